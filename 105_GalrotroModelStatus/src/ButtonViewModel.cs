using System.Diagnostics;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.View.Shared;

namespace Galrotro.Model.Status
{
    /// <summary>
    /// Toolbar button whose Enabled state is driven only by whether a command is attached.
    /// </summary>
    internal class ButtonViewModel : IButtonViewModel
    {
        public string Text { get; set; }

        private ICommand command;
        public ICommand Command
        {
            get { return command; }
            // Setting the command is the only way Enabled changes, so assigning null disables the
            // button.
            set
            {
                command = value;
                Enabled = (command != null);
            }
        }

        public string Tooltip { get; private set; }

        public bool Enabled { get; private set; }

        internal ButtonViewModel(string text, string tooltip, ICommand command)
        {
            Text = text;
            Tooltip = tooltip;
            Command = command;
        }

        public void ExecuteCommand()
        {
            // A disabled button can still be invoked; this logs and returns instead of throwing.
            if (Command == null)
            {
                UserInterfaceLog.GetLogger()
                    .Log(TraceLevel.Warning, "No command to execute for: {0}", Text);
                return;
            }
            
            UserInterfaceLog.GetLogger()
                .Log(TraceLevel.Info, "Executing command for: {0}", Text);

            Command.Execute(new object[0]);
        }
    }
}
