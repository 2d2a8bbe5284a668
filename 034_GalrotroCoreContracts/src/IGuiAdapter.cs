using System;
using System.Threading;
using System.Windows.Forms;

namespace Galrotro.Core.Contracts
{
	/// <summary>
	/// This interface is a placeholder that allows for UI independent business logic inside
	/// <see cref="IGuiInteractor"/>. It defines the few methods that are required to
	/// be UI interface.
	/// </summary>
	public interface IGuiAdapter
	{
		/// <summary>
		/// Holds a reference to the main interactor class.
		/// </summary>
		IGuiInteractor GuiInteractor { get; }

		/// <summary>
		/// Encapsulates the information and methods handled by the notification
		/// area icon.
		/// </summary>
		NotifyIcon NotificationArea { get; }

		/// <summary>
		/// Holds a reference to the main form.
		/// </summary>
		Form MainForm { get; }

		/// <summary>
		/// Contains a synchronization context.
		/// </summary>
		SynchronizationContext SyncContext { get; }

		/// <summary>
		/// Returns/sets the visibility of the toolbar form.
		/// </summary>
		bool ToolbarVisible { get; set; }

		/// <summary>
		/// Signals and waits for the UI to show up.
		/// </summary>
		void DoOpenView();

		/// <summary>
		/// Starts the process of bringing the main UI to front.
		/// </summary>
		void DoBringToFront();

		/// <summary>
		/// Starts the process of activating the main UI.
		/// </summary>
		void DoActivate();

		/// <summary>
		/// Event that signals the main form is closing.
		/// </summary>
		event EventHandler<FormClosingEventArgs> OnFormClosing;

		/// <summary>
		/// Event that signals the main form is loading.
		/// </summary>
		event EventHandler Load;

		/// <summary>
		/// Switches the UI to run from the notification area icon alone, without the main form.
		/// </summary>
		void OnShowInSystrayOnly();

		/// <summary>
		/// Sets the control to the desired index from the toolbar UI
		/// </summary>
		/// <param name="index">The desired toolbar index</param>
		void DoSetControlTo(int index);

		/// <summary>
		/// Holds the notification icon context menu
		/// </summary>
		ContextMenuStrip MenuItems { get; }
	}
}
