/*
 * Declares the model behind the main window. It holds the form, notification icon and menu,
 * toolbar visibility and startup window type. It handles form loading and closing, program starts,
 * relaunching and switchable views, and raises events for opening the view, tray-only display,
 * control selection and power state changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IGuiModel
  {
    Form MainForm { get; set; }
    NotifyIcon NotificationIcon { set; }
    ContextMenuStrip NotificationItems { set; }
    bool ToolbarVisible { get; set; }
    string ApplicationName { get; }
    L0StartupWindowType StartupWindow { get; }
    bool HideWhenCloseButtonClicked { get; }
    /// <summary>
    /// Shares the screen name key with SetLocationForScreen; defaultLocation is supplied alongside
    /// it.
    /// </summary>
    Point GetLocationForScreen(string screenName, Point defaultLocation);
    void SetLocationForScreen(string screenName, Point location);
    event Action OnOpenView;
    event Action<int> SetControlTo;
    event Action ShowInSystrayOnly;
    void FormClosing(FormClosingEventArgs args);
    void FormLoading();
    void StartProgram(ToolStripMenuItem item);
    void ContextMenuNotificationConnect_Click();

    void RelaunchApplication(bool stdView);

    void RegisterSwitchableViews(IList<Form> views);

    event Action<bool> PowerStateChanged;

    void InitServiceCheck();

    string Title { get; }
  }
}
