/*
 * Command tied to one IPriorizable subject and one direction. Each Execute moves that subject in
 * the stored direction and ignores its arguments.
 */
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.Common;

namespace Galrotro.View.Commands
{
    sealed class ChangePriorizationCommand : ICommand
    {
        readonly IPriorizable subject;
        /// <summary>
        /// The direction is fixed per instance, so moving up and moving down each need their own
        /// command object.
        /// </summary>
        readonly PriorizationDirection direction;

        public ChangePriorizationCommand(IPriorizable subject, PriorizationDirection direction)
        {
            this.subject = subject;
            this.direction = direction;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            subject.Move(direction);
        }

        #endregion
    }
}
