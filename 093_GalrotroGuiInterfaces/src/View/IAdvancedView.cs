/*
 * Describes the advanced main window as presenters see it. It combines presenter, view,
 * function-selector and dialog contracts and exposes WinForms-style events and a synchronization
 * context. It builds tabs, the notification menu and the application menu from supplied items.
 * Load, FormClosing, Shown and Text match the members of the same name on Form, so a Form
 * implementer satisfies them with its own.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Presenter;

namespace Galrotro.Gui.Interfaces.View
{
    public interface IAdvancedView : IPresenterView, IView, IFunctionSelector, IDialogView
    {
        event Action LoadContextMenu;
        event EventHandler Load;
        event FormClosingEventHandler FormClosing;
        event EventHandler Shown;

        string Text { get; set; }

        /// <summary>
        /// A SynchronizationContext lets other threads marshal work onto the view's thread through
        /// Post or Send.
        /// </summary>
        SynchronizationContext SyncContext { get; }

        /// <summary>
        /// Gets the toolbar.
        /// </summary>
        IToolbar Toolbar { get; }

        NotifyIcon NotificationIcon { get; }

        IPresenter ActivePresenter { get; }

        IEnumerable<IMenuItemTool> JumpListItems { get; }

        /// <summary>
        /// Takes FormClosingEventArgs, so it is not Form.Close() and a Form implementer must supply
        /// it separately.
        /// </summary>
        void Close(FormClosingEventArgs e);

        /// <summary>
        /// Generates the tabs.
        /// </summary>
        /// <param name="plugins">The plugins.</param>
        void GenerateTabs(IEnumerable<IPresenter> plugins);

        /// <summary>
        /// Generates the notification item.
        /// </summary>
        ContextMenuStrip GenerateNotificationItem(IEnumerable<IMenuItemTool> context);

        void GenerateApplicationMenu(IEnumerable<IMenuTool> menuitems);
    }
}
