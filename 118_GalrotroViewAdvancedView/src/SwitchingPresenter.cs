/*
 * Switches the application between a standard form and an advanced form. It keeps CurrentView,
 * each form's IsActiveView flag, the model's MainForm and the switch model in step, and raises
 * BeforeViewSwitched before each switch. It restores minimized forms by sending WM_SYSCOMMAND with
 * SC_RESTORE, and feeds the taskbar the current window handle and jump list items. Both forms'
 * screen locations are read from the model at construction and written back when either form's
 * handle is destroyed. The welcome screen is shown once, shortly after whichever form is first
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Base.Win32;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;
using Galrotro.LogEngine;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.AdvancedView
{
    internal sealed class SwitchingPresenter : ISwitchingPresenter
    {
        #region member variables

        private static readonly Logger Logger = LoggerProvider.GetKnownLogger(KnownLoggerType.UserInterface);

        private readonly IGuiModel model;

        private readonly ISwitchControlModel switchModel;

        private readonly IWelcomeScreenPresenter welcomeScreenPresenter;

        private readonly ITaskBar taskBar;

        /// <summary>
        /// The form that most recently raised Activated; it stays null until either form is
        /// activated.
        /// </summary>
        private Form activatedForm;

        #endregion

        #region lifecycle methods

        /// <summary>
        /// Takes the two forms it switches between and joins their events; the model's startup window
        /// becomes the current view and the model's main form, which the GUI's run shows.
        /// </summary>
        internal SwitchingPresenter(IGuiModel model, ISwitchControlModel switchModel, IWelcomeScreenPresenter welcomeScreenPresenter, ITaskBar taskBar, Form standardView, Form advancedView)
        {
            this.model = model;
            this.switchModel = switchModel;
            this.welcomeScreenPresenter = welcomeScreenPresenter;
            this.taskBar = taskBar;
            StandardView = standardView;
            AdvancedView = advancedView;

            StandardView.Load += OnStandardViewLoad;
            // Both Shown events lead to HandleFirstShow, which unsubscribes from both, so its work
            // runs once for whichever form appears first.
            StandardView.Shown += HandleFirstShow;
            AdvancedView.Shown += HandleFirstShow;
            // Destroying either form's handle saves both locations, and the handler then removes
            // itself from both forms so the save happens once.
            StandardView.HandleDestroyed += SaveViewLocations;
            AdvancedView.HandleDestroyed += SaveViewLocations;
            StandardView.Activated += InvokeEventStandardViewActivated;
            AdvancedView.Activated += InvokeEventAdvancedViewActivated;
            var advancedViewLink = AdvancedView as IAdvancedView;
            if (advancedViewLink != null)
            {
                advancedViewLink.LoadContextMenu += LoadContextMenu;
            }

            model.OnOpenView += Show;
            model.ShowInSystrayOnly += CloseButtonClicked;
            // ReadViewLocations, like the casts below, assumes both forms implement IDialogView.
            ReadViewLocations();

            // A Standard startup window selects the standard form; any other value selects the
            // advanced form.
            CurrentView = model.StartupWindow == L0StartupWindowType.Standard ? StandardView : AdvancedView;
            ((IDialogView)AdvancedView).IsActiveView = CurrentView == AdvancedView;
            ((IDialogView)StandardView).IsActiveView = CurrentView == StandardView;
            model.MainForm = CurrentView;
            IndicateSwitching();
        }

        #endregion

        #region lifecycle events

        /// <summary>
        /// Raised by SwitchToWindow before the old view is hidden and CurrentView changes.
        /// </summary>
        public event Action<L0StartupWindowType> BeforeViewSwitched;

        #endregion

        #region properties
        public Form CurrentView { get; set; }
        public Form ActiveForm
        {
            get
            {
                // Falls back to CurrentView until some form has raised Activated.
                return activatedForm ?? CurrentView;
            }
        }

        public Form StandardView { get; set; }

        public Form AdvancedView { get; set; }

        #endregion

        #region switchingPresentMethods

        public void GenerateJumpListCollection(IEnumerable<IJumpListTool> jumpListTools)
        {
            using (new Tracer())
            {
                // Without a taskbar, no jump list is built.
                if (taskBar == null)
                {
                    return;
                }

                ToolStrip jumpListContainer = new ToolStrip();
                foreach (var jumpListItem in jumpListTools)
                {
                    // Each tool is cast to ToolStripMenuItem; a tool of any other type throws
                    // InvalidCastException.
                    var menuItem = (ToolStripMenuItem)jumpListItem;
                    jumpListContainer.Items.Add(menuItem);
                }

                taskBar.JumpListContainer = jumpListContainer;
            }
        }

        public void SwitchToAdvanced()
        {
            using (new Tracer())
            {
                var  switchingMode = switchModel.SwitchingMode;
                // In immediate switching mode, only the advanced form is shown. CurrentView, the
                // IsActiveView flags and BeforeViewSwitched are left untouched.
                if (switchingMode == L0SwitchingMode.ImmediateSwitching)
                {
                    AdvancedView.Show();
                    return;
                }

                // When the advanced form is already current and a taskbar exists, it is first
                // restored if minimized. The switch below then still runs.
                if (CurrentView == AdvancedView && taskBar != null)
                {
                    ShowAdvancedView();
                }

                SwitchToWindow(L0StartupWindowType.Advanced);
            }
        }

        public void SwitchToStandardView()
        {
            using (new Tracer(CurrentView == StandardView))
            {
                // A switch to a view that is already current is skipped, so BeforeViewSwitched is
                // not raised twice for the same target.
                if (CurrentView == StandardView)
                {
                    return;
                }

                SwitchToWindow(L0StartupWindowType.Standard);
            }
        }

        public bool AdvancedViewIsActive()
        {
            using (new Tracer(CurrentView == StandardView))
            {
                return CurrentView == AdvancedView;
            }
        }

        /// <summary>
        /// opens the current view and restores it from the minimized state
        /// </summary>
        public void Open()
        {
            using (new Tracer())
            {
                try
                {
                    Logger.Log(TraceLevel.Info, "SwitchingPresenter:Open");

                    // Does nothing when there is no current view or its handle is zero.
                    if (CurrentView == null || CurrentView.Handle == IntPtr.Zero)
                    {
                        return;
                    }

                    CurrentView.ShowInTaskbar = true;
                    // TopMost is set for the restore and cleared afterward, so the form comes up
                    // above other windows without staying pinned there.
                    CurrentView.TopMost = true;
                    User32Dll.CliSendMessageW(CurrentView.Handle, Win32Common.CLI_WM_SYSCOMMAND, new IntPtr(Win32Common.CLI_SC_RESTORE), IntPtr.Zero);
                    CurrentView.TopMost = false;
                    CurrentView.Visible = true;

                    // Tells the model whether the standard view is the one being relaunched.
                    // Exceptions from any of these steps are logged, not rethrown.
                    model.RelaunchApplication(CurrentView == StandardView);
                }
                catch (Exception e)
                {
                    Logger.Log(TraceLevel.Error, e, "SwitchingPresenter:Open");
                }
            }
        }

        public void Show()
        {
            using (new Tracer(FormToString("CurrentView", CurrentView)))
            {
                // The show and restore steps run only while the current form is hidden. A visible
                // form only gets its taskbar handle updated and is brought to the foreground.
                if (CurrentView != null && !CurrentView.Visible)
                {
                    var standardViewNotification = StandardView as IStandardViewNotification;
                    // Notifications from the standard form are disabled when the advanced form is
                    // the one being shown.
                    if (standardViewNotification != null && CurrentView != StandardView)
                    {
                        standardViewNotification.DisableNotification();
                    }

                    if (!CurrentView.ShowInTaskbar)
                    {
                        CurrentView.ShowInTaskbar = true;
                    }

                    IndicatingViewSwitching();
                    if (CurrentView.WindowState == FormWindowState.Minimized)
                    {
                        User32Dll.CliSendMessageW(CurrentView.Handle, Win32Common.CLI_WM_SYSCOMMAND, new IntPtr(Win32Common.CLI_SC_RESTORE), IntPtr.Zero);
                    }
                }

                if (taskBar != null)
                {
                    if (CurrentView != null)
                    {
                        Logger.Log(TraceLevel.Verbose,"SwitchingPresenter:Show, taskBar handle={0}", CurrentView.Handle);
                        // The taskbar is told the current form's handle before IndicateSwitching,
                        // so its display follows the view now shown.
                        taskBar.ViewHandle = CurrentView.Handle;
                    }

                    taskBar.IndicateSwitching();
                }

                if (CurrentView != null)
                {
                    var temp = CurrentView.Handle;

                    if (temp != IntPtr.Zero)
                    {
                        User32Dll.CliBringWindowToForeground(temp);
                    }
                }
            }
        }

        public void ShowAdvancedWindow()
        {
            using (new Tracer())
            {
                // Shows the advanced form with the standard form as its owner, without changing
                // CurrentView.
                AdvancedView.Show(StandardView);
            }
        }

        public void SwitchToWindow(L0StartupWindowType type)
        {
            using (new Tracer(type))
            {
                // The event fires first, so listeners such as MainPresenter suspend or resume the
                // presenter while the old view is still current. The old view is then hidden and
                // the new one becomes current. Example: for Standard, the advanced form's
                // IsActiveView becomes false and the standard form's becomes true.
                OnBeforeViewSwitched(type);

                Hide();
                CurrentView = type == L0StartupWindowType.Standard ? StandardView : AdvancedView;

                var advView = AdvancedView as IDialogView;
                if (advView != null)
                {
                    advView.IsActiveView = type != L0StartupWindowType.Standard;
                }

                var stdView = StandardView as IDialogView;
                if (stdView != null)
                {
                    stdView.IsActiveView = type == L0StartupWindowType.Standard;
                }

                model.MainForm = CurrentView;

                IndicateSwitching();
                Logger.Log(TraceLevel.Verbose, "SwitchingPresenter --> Switching to " + (type == L0StartupWindowType.Standard ? "StandardWindow" : "AdvancedWindow"));
                // Show takes its show-and-restore branch because the new view is normally still
                // hidden at this point.
                Show();
            }
        }

        public void Hide()
        {
            using (new Tracer(FormToString("CurrentView", CurrentView)))
            {
                if (CurrentView == null)
                {
                    return;
                }

                CurrentView.Hide();
            }
        }

        private void HandleFirstShow(object sender, EventArgs e)
        {
            using (new Tracer())
            {
                StandardView.Shown -= HandleFirstShow;
                AdvancedView.Shown -= HandleFirstShow;

                // After 500 ms, the first tick shows the welcome screen. The finally block
                // disposes the timer after that tick whether or not the call throws, and
                // exceptions are discarded.
                Timer myTimer = (new Timer { Interval = 500 });
                myTimer.Tick += (s, ea) =>
                    {
                        try
                        {
                            ShowWelcomeScreen();
                            myTimer.Stop();
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            myTimer.Dispose();
                        }
                    };

                myTimer.Start();
                // The service check starts immediately, before the timer's first tick shows the
                // welcome screen.
                model.InitServiceCheck();
            }
        }

        private void ReadViewLocations()
        {
            using (new Tracer())
            {
                // Each form's location is looked up by its Name, with its current DesktopLocation
                // passed along.
                Logger.Log(TraceLevel.Verbose,"SwitchingPresenter:ReadViewLocations");
                (AdvancedView as IDialogView).WindowsLocation = model.GetLocationForScreen(AdvancedView.Name, AdvancedView.DesktopLocation);
                (StandardView as IDialogView).WindowsLocation = model.GetLocationForScreen(StandardView.Name, StandardView.DesktopLocation);
            }
        }

        private void SaveViewLocations(object sender, EventArgs e)
        {
            using (new Tracer())
            {
                // Unsubscribing from both forms keeps the destruction of the second handle from
                // saving again.
                StandardView.HandleDestroyed -= SaveViewLocations;
                AdvancedView.HandleDestroyed -= SaveViewLocations;

                Logger.Log(TraceLevel.Verbose,"SwitchingPresenter:SaveViewLocations");
                // Locations are stored under each form's Name, the same keys used by
                // ReadViewLocations.
                model.SetLocationForScreen(AdvancedView.Name, ((IDialogView)AdvancedView).WindowsLocation);
                model.SetLocationForScreen(StandardView.Name, ((IDialogView)StandardView).WindowsLocation);
            }
        }

        private void ShowWelcomeScreen()
        {
            using (new Tracer())
            {
                if (CurrentView == null)
                {
                    return;
                }

                welcomeScreenPresenter.ShowWelcomeScreen();
            }
        }

        private void OnBeforeViewSwitched(L0StartupWindowType type)
        {
            using (new Tracer())
            {
                // Copying the delegate to a local means a handler removed between the null check
                // and the call cannot cause a null invocation.
                Action<L0StartupWindowType> handler = BeforeViewSwitched;
                if (handler != null)
                {
                    handler(type);
                }
            }
        }

        private void ShowAdvancedView()
        {
            using (new Tracer())
            {
                // Show restores a minimized form only while it is hidden, so hiding it first makes
                // Show take the restore path.
                if (CurrentView.WindowState == FormWindowState.Minimized)
                {
                    Hide();
                    Show();
                }
            }
        }

        private void IndicateSwitching()
        {
            using (new Tracer())
            {
                // The switch model may be null; when present, it gets the flag and a
                // ChangeCurrentView call with this presenter as sender.
                if (switchModel != null)
                {
                    switchModel.IsStandardView = (CurrentView == StandardView);
                    switchModel.ChangeCurrentView(this, CurrentView == StandardView);
                }
            }
        }

        private void IndicatingViewSwitching()
        {
            using (new Tracer())
            {
                CurrentView.Show();
                CurrentView.Activate();
            }
        }

        /// <summary>
        /// Builds a trace label such as "CurrentView: StandardView Visible=True,
        /// WindowState=Normal", or "CurrentView: null" for a null form. Any exception is discarded
        /// and the text built so far is returned.
        /// </summary>
        private string FormToString(string label, Form form)
        {
            var result = new StringBuilder(label);

            try
            {
					result.Append(": ");
                if (form == null)
                {
                    result.Append("null");
                    return result.ToString();
                }

                if (form == StandardView)
                {
                    result.Append("StandardView");
                }
                else if (CurrentView == AdvancedView)
                {
                    result.Append("AdvancedView");
                }
                else
                {
                    result.Append("UNKNOWN");
                    return result.ToString();
                }

                result.AppendFormat(" Visible={0}, WindowState={1}", form.Visible, form.WindowState);
            }
            catch (Exception)
            {
            }

            return result.ToString();
        }

        private void LoadContextMenu()
        {
            IAdvancedView advancedViewLink = AdvancedView as IAdvancedView;
            // Needs the advanced view's link interface, its jump list items and a taskbar;
            // otherwise nothing is set up.
            if (advancedViewLink == null || advancedViewLink.JumpListItems == null || taskBar == null)
            {
                return;
            }

            string strConnect = Strings.Connect;
            string strDisconnect = Strings.Disconnect;

            foreach (var item in advancedViewLink.JumpListItems)
            {
                var t = item as IJumpListTool;
                if (t != null)
                {
                    // Only the first jump list tool whose text equals the localized Connect or
                    // Disconnect string is used. The thumbnail always gets the Connect caption,
                    // with both form handles and the mobile image.
                    if ((t.Text == strConnect || t.Text == strDisconnect))
                    {
                        var image = Images.Mobile_32x32;
                        taskBar.InitializeThumbnail(StandardView.Handle, AdvancedView.Handle, image, strConnect, t);
                        break;
                    }
                }
            }
        }

        private void OnStandardViewLoad(object sender, EventArgs e)
        {
            using (new Tracer())
            {
                model.FormLoading();
            }
        }

        #endregion

        #region uiEvents

        private void CloseButtonClicked()
        {
            using (new Tracer())
            {
                // Reached through the model's ShowInSystrayOnly event; without a current view, the
                // call is only logged.
                if (CurrentView == null)
                {
                    Logger.Log(TraceLevel.Verbose, "--> Close Action failed - no current view available");
                    return;
                }

                var currentView = CurrentView as IDialogView;
                // A current form that does not implement IDialogView is left as it is.
                if (currentView != null)
                {
                    currentView.ShowInSystrayOnly();
                }
            }
        }

        #endregion


        private void InvokeEventStandardViewActivated(object sender, EventArgs e)
        {
            // Records which form was activated last, so ActiveForm can report it even when it is
            // not CurrentView.
            activatedForm = StandardView;
        }

        private void InvokeEventAdvancedViewActivated(object sender, EventArgs e)
        {
            activatedForm = AdvancedView;
        }
    }
}
