/*
 * Executing the command tells the notification view given at construction to show itself, ignoring
 * any arguments passed in.
 */
using Galrotro.Gui.Interfaces.View;
using Galrotro.Contracts.Common;

namespace Galrotro.View.Commands
{
	internal sealed class NotificationCommand : ICommand
	{
		readonly INotificationView selector;

		public NotificationCommand(INotificationView selector)
		{
			this.selector = selector;
		}

		public void Execute(params object[] tag)
		{
			selector.Show(string.Empty);
		}
    }
}
