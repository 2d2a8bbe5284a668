/*
 * Contract for the main GUI adapter. It ties together the main form, the tray icon with its
 * context menu and notification area, and the toolbar and view state. Callers drive it through
 * methods such as StartProgram, DoOpenView, DoSetControlTo and OnPowerStateChanged. They listen on
 * its events for connection clicks, view switches and the form closing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Adapter
{
    public interface IGuiAdapter
    {
        void StartProgram(ToolStripMenuItem item);
        IEnumerable<IProgram> ShortcutProgramsForNotificationBar { get; }
        void ActivateOnce();
        event Action ConnectionClickEvent;
        IGuiInteractor GuiInteractor { get; }
        NotifyIcon NotificationIcon { get; }
        INotificationArea NotificationArea { get; }
        Form MainForm { get; }
        bool ToolbarVisible { get; set; }
        bool IsStandardView { get; }
        event Action<bool> ViewSwitched;
        void DoOpenView();
        void OnPowerStateChanged(bool resumedFromSuspend);
        void OnShowInSystrayOnly();
        event Action<FormClosingEventArgs> OnFormClosing;
        void DoSetControlTo(int index);
        ContextMenuStrip MenuItems { get; }
        void SetMainFormEnabledNotTop(bool guiIsEnabled);
    }
}
