using System;
using System.Windows.Forms;

namespace Galrotro.Core.Contracts
{
	/// <summary>
	/// Interface that holds the main GUI interactor.
	/// </summary>
	public interface IGuiInteractor
	{
		/// <summary>
		/// Returns a reference to the UI that has no business logic.
		/// </summary>
		IGuiAdapter GuiAdapter { get; set; }

		/// <summary>
		/// Callback to be called when the user clicks on the notification area context
		/// menu's connect button.
		/// </summary>
		void ContextMenuNotificationConnect_Click();

		/// <summary>
		/// Returns the program that corresponds to a specific menu item.
		/// </summary>
		/// <param name="item">A menu item that is part of the toolbar.</param>
		IProgram GetProgramFromMenuItem(ToolStripMenuItem item);

		/// <summary>
		/// Event fired when the power state changes.
		/// </summary>
		event Action<bool> PowerStateChanged;
	}
}
