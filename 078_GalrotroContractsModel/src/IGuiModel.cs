/*
 * Model behind the main Windows Forms window and tray icon. The view passes it the form and
 * forwards form loading and closing to it. The model stores screen positions by name and exposes
 * startup and close-button behaviour and a UI synchronization provider. It also raises events to
 * open, activate or hide the window and when the power state changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Galrotro.Contracts.Common;

using Galrotro.Platform;

using Galrotro.Core.Contracts;

using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Model
{
  public interface IGuiModel
  {
    Form MainForm { get; set; }
    IUiSynchronizationProvider SyncContext { get; }

    /// <summary>
    /// Write-only, like NotificationItems: the view hands these over but cannot read them back
    /// through this interface.
    /// </summary>
    NotifyIcon NotificationIcon { set; }
    bool ToolbarVisible { get; set; }

    event EventHandler OnOpenView;
    event EventHandler<EventArgs> Activate;
    event Action<int> SetControlTo;
    event EventHandler ShowInSystrayOnly;

    void FormClosing( FormClosingEventArgs args );
    void FormLoading();

    void StartProgram( ToolStripMenuItem item );
    void ContextMenuNotificationConnect_Click();

    ContextMenuStrip NotificationItems{ set; }
    string ApplicationName { get; }

    L0StartupWindowType StartupWindow { get; }
    bool HideWhenCloseButtonClicked { get; }

    Point GetLocationForScreen( string screenName,Point defaultLocation );
    void SetLocationForScreen( string screenName, Point location );

    void RelaunchApplication( bool stdView );

    void RegisterSwitchableViews( IList<Form> views );

    event Action<bool> PowerStateChanged;

    void InitServiceCheck();
    string Title
    {
      get;
    }
  }
}
