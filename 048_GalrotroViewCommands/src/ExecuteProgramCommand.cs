using System;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Command object which executes a program.
    /// </summary>
    public class ExecuteProgramCommand : ICommand
    {
        #region ICommand Members

        /// <summary>
        /// The program to execute.
        /// </summary>
        public IProgram Program { get; set; }

        /// <summary>
        /// Raised by Execute with the current Program; with no subscriber nothing happens.
        /// </summary>
        public event Action<IProgram> ExecuteProgram;

        /// <summary>
        /// Chains command execution to logic presenter.
        /// </summary>
        /// <param name="tag">N/A.</param>
        public void Execute(params object[] tag)
        {
            // Copied to a local so an unsubscribe on another thread between the check and the call
            // cannot cause a null invocation.
            var handler = ExecuteProgram;
            if (handler != null)
            {
                handler(this.Program);
            }
        }

        #endregion

        /// <summary>
        /// Constructor for needed data for command.
        /// </summary>
        /// <param name="button">The program.</param>
        public ExecuteProgramCommand(IProgram button)
        {
            // Program has a public setter, so the value passed here can be replaced before Execute
            // runs.
            this.Program = button;
        }
    }
}
