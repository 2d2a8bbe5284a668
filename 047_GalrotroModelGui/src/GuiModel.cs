using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.LogEngine;

namespace Galrotro.Model.Gui
{
    using IGuiAdapter = Galrotro.Gui.Interfaces.Adapter.IGuiAdapter;

    /// <summary>
    /// Gui Model - implementation
    /// </summary>
    internal class GuiModel : IGuiModel, IGuiAdapter, ISwitchControlModel
    {

        #region - Members

        private Form mainForm;
        private ContextMenuStrip context;

        #region - Models

        private readonly IUserDialogsModel userDialogsModel;
        private readonly IProgressbarModel progressbarModel;
        private readonly IProgramModel programsModel;
        private readonly ITaskbarAdapter taskBarAdapter;
        private readonly IConnectionRequiredCheckModel connectionRequiredCheck;
        private readonly IEnhancedInternetDetection enhancedConnectionDetection;

        #endregion

        // used for form position
        private readonly IGuiPersistence guiPersistence;

        private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GuiModel);

        // Used for view switch
        private IList<Form> availableViews;

        // Window title
        private string applicationTitle;

        // One IL2CoreGuiSeparation instance for the getters
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        /// <summary>
        /// The first time the GUI is being run
        /// </summary>
        private bool isFirstIn = true;

        private readonly ISynchronizationLogicModel synchronization;
        #endregion

        /// <summary>
        /// Notification button clicked
        /// </summary>
        public event System.Action ConnectionClickEvent;

        #region - Constructor

        /// <summary>
        /// Persistence and the core-GUI separation come from the instance provider, and the other
        /// models are injected. The title is captured once here, so later changes to the profile's
        /// application name are not reflected in Title.
        /// </summary>
        internal GuiModel(IGuiInteractor guiInteractor, ICoreInstanceProvider coreInstanceProvider, IUserDialogsModel userDialogsModel, IProgressbarModel progressbarModel, IProgramModel programsModel, ITaskbarAdapter taskBarAdapter, IConnectionRequiredCheckModel connectionRequiredCheck, IEnhancedInternetDetection enhancedConnectionDetection, ISynchronizationLogicModel synchronization)
        {
            // Get instances
            this.coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            this.guiPersistence = coreInstanceProvider.GetInstanceOf<IGuiPersistence>();

            this.GuiInteractor = guiInteractor;
            this.userDialogsModel = userDialogsModel;
            this.progressbarModel = progressbarModel;
            this.programsModel = programsModel;
            this.taskBarAdapter = taskBarAdapter;
            this.connectionRequiredCheck = connectionRequiredCheck;
            this.enhancedConnectionDetection = enhancedConnectionDetection;
            this.synchronization = synchronization;

            // Get title
            this.applicationTitle = this.coreGuiSeparation.OpcoProfileDisplayApplicationName;

            // Observe model changes
            this.progressbarModel.OnGuiEnable += progressbarModel_OnGuiEnable;
        }

        #endregion

        #region - Public

        /// <summary>
        /// PowerStateChanged
        /// </summary>
        /// <param name="resumedFromSuspend">Resumed from suspend</param>
        public void OnPowerStateChanged(bool resumedFromSuspend)
        {
            // The event field is read twice, once for the check and once for the call, so an
            // unsubscribe in between could make the call throw. The same check-then-invoke pattern
            // is used by the other event raisers in this class.
            if (PowerStateChanged != null)
            {
                this.PowerStateChanged(resumedFromSuspend);
            }
        }

        /// <summary>
        /// Disabled the form and its subforms if mobile connection proccess is initiated
        /// </summary>
        /// <param name="enable">Connection initiation state</param>
        private void progressbarModel_OnGuiEnable(bool enable)
        {
            // When switchable views are registered, every one of them is enabled or disabled, and
            // the main form is left alone. The main form is only touched when no views were
            // registered or the list is empty.
            if (this.availableViews != null && this.availableViews.Count > 0)
            {
                foreach (var view in this.availableViews)
                {
                    // This handler runs in whatever thread the progress bar model raises
                    // OnGuiEnable on; nothing here marshals the call to the UI thread.
                    view.Enabled = enable;
                }
            }
            else if (this.mainForm != null)
            {
                this.mainForm.Enabled = enable;
            }
        }

        /// <summary>
        /// Start procedure
        /// </summary>
        /// <remarks>Right now no action defined</remarks>
        public void Run()
        {
        }

        /// <summary>
        /// Gets the program corresponding to the notification bar item selected from the NotificationArea by the user.
        /// </summary>
        /// <param name="item">The menu item selected by the user.</param>
        /// <returns>The program corresponding to the notification bar item or null if no program was found.</returns>
        private IProgram GetProgramFromMenuItem(ToolStripMenuItem item)
        {
            // Only menu items whose Tag is an IQualaliaProgram can be matched. Any other tag, or no tag
            // at all, gives null and a warning.
            IQualaliaProgram qualaliaProgram = item.Tag as IQualaliaProgram;
            if (qualaliaProgram == null)
            {
                logger.Log(TraceLevel.Warning, "GetProgramFromMenuItem: not a QualaliaProgram, menuItem=" + item.Text);
                return null;
            }

            // The programs are matched by UniqueId against the visible notification-area programs
            // as they are queried right now. A program that has become hidden since the menu was
            // built is therefore not found. If several programs share the same id, the first one
            // wins.
            foreach (IProgram program in this.ShortcutProgramsForNotificationBar)
            {
                if (program.UniqueId != qualaliaProgram.UniqueId)
                {
                    continue;
                }

                return program;
            }

            logger.Log(TraceLevel.Warning, "GetProgramFromMenuItem: Program not found, menuItem=" + item.Text);
            return null;
        }
        #endregion

        #region Interface: IGuiAdapter

        /// <summary>
        /// Power state changed
        /// </summary>
        public event System.Action<bool> PowerStateChanged;

        /// <summary>
        /// Click on notification bar, show main form
        /// </summary>
        public void ContextMenuNotificationConnect_Click()
        {
            // The delegate is copied to a local before the null check. An unsubscribe between the
            // check and the call therefore cannot make the call null, and the handler posted is
            // the one that existed when the click came in.
            var handler = this.ConnectionClickEvent;
            if (handler != null)
            {
                // The handler is not called directly but posted through the synchronization model.
                // Exceptions are caught inside the callback because they would otherwise surface
                // on the posting target rather than with this caller.
                this.synchronization.Post(new SendOrPostCallback((param) =>
                {
                    try
                    {
                        handler();
                    }
                    catch (Exception ex)
                    {
                        this.logger.Log(System.Diagnostics.TraceLevel.Error, ex);
                    }
                }));
            }
        }

        /// <summary>
        /// Init service check
        /// </summary>
        public void InitServiceCheck()
        {
            this.enhancedConnectionDetection.InitServiceCheck();
        }

        /// <summary>
        /// Start application with a tool strip menu item
        /// </summary>
        public void StartProgram(ToolStripMenuItem item)
        {
            IProgram program = this.GetProgramFromMenuItem(item);
            if (program != null)
            {
                // Starting a program is posted the same way as the connect click. A program that
                // is not found returns nothing and posts nothing, and that case has already been
                // logged.
                this.synchronization.Post(new SendOrPostCallback((param) =>
                {
                    try
                    {
                        // Start program
                        this.connectionRequiredCheck.StartProgram(program);
                    }
                    catch (Exception ex)
                    {
                        this.logger.Log(System.Diagnostics.TraceLevel.Error, ex);
                    }
                }));
            }
        }

        /// <summary>
        /// Toolstrip Control for the notification bar
        /// </summary>
        public System.Windows.Forms.ContextMenuStrip NotificationItems
        {
            set
            {
                context = value;
            }
        }

        /// <summary>
        /// Forms loading
        /// </summary>
        public void FormLoading()
        {
            // Initialize ToolbarVisible with the opcoprofile ribbon minimized value
            // The opcoprofile ribbon minimized value is updated every time onFormClosing is executed
            ToolbarVisible = !this.coreGuiSeparation.UserProfileGuiRibbonSettingsIsMinimized;
            // Selects the control at index 0 each time the form loads. If no handler is subscribed
            // yet, nothing happens.
            DoSetControlTo(0);
        }

        public void SetMainFormEnabledNotTop(bool visible)
        {
            this.synchronization.Post(new SendOrPostCallback((param) =>
            {
                try
                {
                    // TopMost and Enabled are always opposite. Disabling the main form also puts
                    // it on top, and enabling it takes it off top. The parameter name visible
                    // really means enabled here.
                    MainForm.TopMost = !visible;
                    MainForm.Enabled = visible;
                }
                catch (Exception ex)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Error, ex);
                }
            }));
        }

        /// <summary>
        /// Getter mainForm, setter mainForm & userDialogsModel.MainForm
        /// </summary>
        public Form MainForm
        {
            get
            {
                return this.mainForm;
            }
            set
            {
                this.mainForm = value;
                // The dialogs model gets the same form as its owner; setting null clears it there
                // too.
                this.userDialogsModel.MainForm = this.mainForm;
            }
        }

        /// <summary>
        /// Get location for a screen
        /// </summary>
        /// <param name="screenName">Settings ScreenName</param>
        /// <param name="defaultLocation">Default location</param>
        /// <returns>Screen location</returns>
        public Point GetLocationForScreen(string screenName, Point defaultLocation)
        {
            int x = defaultLocation.X;
            int y = defaultLocation.Y;
            // The persistence layer gets x and y already set to the defaults, so if it does not
            // write them, the default location is returned unchanged.
            this.guiPersistence.ReadLocation(screenName, ref x, ref y);
            return new Point(x, y);
        }

        /// <summary>
        /// Set location for a screen
        /// </summary>
        /// <param name="screenName">Settings ScreenName</param>
        /// <param name="location">Location</param>
        public void SetLocationForScreen(string screenName, Point location)
        {
            this.guiPersistence.SaveLocation(screenName, location.X, location.Y);
        }

        /// <summary>
        /// Toolbar visible
        /// </summary>
        public bool ToolbarVisible { get; set; }

        /// <summary>
        /// Event for opening views
        /// </summary>
        public event System.Action OnOpenView;

        /// <summary>
        /// Event for showing "systray only"
        /// </summary>
        public event System.Action ShowInSystrayOnly;

        /// <summary>
        /// Event for control select
        /// </summary>
        public event Action<int> SetControlTo;

        /// <summary>
        /// Called on before form close
        /// </summary>
        public event Action<FormClosingEventArgs> OnFormClosing;

        /// <summary>
        /// Form closing
        /// </summary>
        /// <param name="args">Event args</param>
        public void FormClosing(FormClosingEventArgs args)
        {
            // Save the state of the Ribbon for the next session
            coreGuiSeparation.UserProfileGuiRibbonSettingsIsMinimized = !ToolbarVisible;

            if (OnFormClosing != null)
            {
                // OnFormClosing subscribers run after the ribbon state has been saved, so
                // cancelling the close through args does not undo that save.
                this.OnFormClosing(args);
            }
        }

        /// <summary>
        /// Relaunch application
        /// </summary>
        /// <param name="stdView">Switch to stdView or not</param>
        public void RelaunchApplication(bool stdView)
        {
            // Relaunching does not restart anything here. It only raises ViewSwitched with the
            // requested view type, the same as ChangeCurrentView.
            InvokeViewSwitched(stdView);
        }

        /// <summary>
        /// Application name
        /// </summary>
        public string ApplicationName
        {
            // OpcoProfile.Display.ApplicationName
            get
            {
                return this.coreGuiSeparation.OpcoProfileDisplayApplicationName;
            }
        }

        /// <summary>
        /// Getter title - setter applicationTitle
        /// </summary>
        public string Title
        {
            get
            {
                if (this.coreGuiSeparation.EnvironmentProductIsQuickStart)
                {
                    // Only in the quick-start product, a leading "Galrotro " (matched
                    // case-insensitively) is removed. The 9 removed characters are the 8 letters
                    // plus the trailing space, so "Galrotro Connect" becomes "Connect". The result
                    // is written back to applicationTitle, so the trim happens once and later
                    // reads return the shortened value.
                    if (applicationTitle.StartsWith("Galrotro ", StringComparison.OrdinalIgnoreCase))
                    {
                        applicationTitle = applicationTitle.Remove(0, 9);
                    }
                }

                return applicationTitle;
            }
        }

        /// <summary>
        /// Startup window / getter OpcoProfile.Misc.Switching.StartupWindow
        /// </summary>
        public L0StartupWindowType StartupWindow
        {
            get
            {
                return this.coreGuiSeparation.OpcoProfileMiscSwitchingStartupWindow;
            }
        }

        /// <summary>
        /// Switching mode / getter OpcoProfile.Misc.Switching.SwitchingMode
        /// </summary>
        public L0SwitchingMode SwitchingMode
        {
            get
            {
                return this.coreGuiSeparation.OpcoProfileMiscSwitchingSwitchingMode;
            }
        }

        /// <summary>
        /// Hide on close button state / getter OpcoProfile.Misc.AdvancedWindowSettings.HideWhenCloseButtonClicked
        /// </summary>
        public bool HideWhenCloseButtonClicked
        {
            get
            {
                return this.coreGuiSeparation.OpcoProfileMiscAdvancedWindowSettingsHideWhenCloseButtonClicked;
            }
        }

        /// <summary>
        /// Access to the framework
        /// </summary>
        public IGuiInteractor GuiInteractor { get; private set; }

        /// <summary>
        /// Notification button object
        /// </summary>
        public NotifyIcon NotificationIcon { get; set; }

        /// <summary>
        /// Notification area object
        /// </summary>
        public INotificationArea NotificationArea
        {
            get { return taskBarAdapter.NotificationArea; }
        }

        /// <summary>
        /// List of all program for notificationbar display
        /// </summary>
        public IEnumerable<IProgram> ShortcutProgramsForNotificationBar
        {
            get
            {
                var qualaliaProgrammes = this.programsModel.GetVisibleProgramsFor(L0Destination.NotificationArea);
                return qualaliaProgrammes;
            }
        }

        /// <summary>
        /// First time the form is being activated to open the startup view
        /// </summary>
        public void ActivateOnce()
        {
            // The flag is cleared before any other step, so the notification area is set up and
            // the main form enabled only on the first call. The flag is not locked, so two threads
            // calling at once could both pass the check.
            if (this.isFirstIn)
            {
                this.isFirstIn = false;
                this.NotificationArea.InFirstRun = false;
                this.NotificationArea.NotificationClosed = false;
                this.NotificationArea.InBackground = false;
                this.NotificationArea.EulaIsSet = true;
                this.NotificationArea.Visible = true;
                // This is posted asynchronously, so the main form becomes enabled after
                // ActivateOnce has returned, not during it.
                SetMainFormEnabledNotTop( true );
            }
        }

        /// <summary>
        /// Event for "show in systray only"
        /// </summary>
        public void OnShowInSystrayOnly()
        {
            if (ShowInSystrayOnly != null)
            {
                // Switching mode SWITCHING_SYSTEM
                // Don't show the window
                this.ShowInSystrayOnly();
            }
        }
        #endregion

        #region - ISwitchControlModel

        /// <summary>
        /// Context menu items
        /// </summary>
        public ContextMenuStrip MenuItems
        {
            get { return context; }
        }

        /// <summary>
        /// Open view
        /// </summary>
        public void DoOpenView()
        {
            if (OnOpenView != null)
            {
                this.OnOpenView();
            }
        }

        /// <summary>
        /// Select Control
        /// </summary>
        /// <param name="index">Index</param>
        public void DoSetControlTo(int index)
        {
            if (SetControlTo != null)
            {
                this.SetControlTo(index);
            }
        }

        /// <summary>
        /// Form view switched event
        /// </summary>
        public event Action<bool> ViewSwitched;

        /// <summary>
        /// Is standaard view
        /// </summary>
        public bool IsStandardView { get; set; }

        /// <summary>
        /// Change form view
        /// </summary>
        /// <param name="caller">The caller of the method that is switching views</param>
        /// <param name="callerIsStdView">Is the caller a Standard View</param>
        public void ChangeCurrentView(object caller, bool callerIsStdView)
        {
            // The caller argument is not used; only the caller's standard-view flag is passed on
            // to ViewSwitched subscribers.
            InvokeViewSwitched(callerIsStdView);
        }

        /// <summary>
        /// Register switchable views for ChangeCurrentView
        /// </summary>
        /// <param name="views">The switchable view instances</param>
        public void RegisterSwitchableViews(IList<Form> views)
        {
            if (views == null)
            {
                return;
            }

            // The caller's list is stored by reference, so later changes to it change which views
            // progressbarModel_OnGuiEnable enables or disables. A null list is ignored and keeps
            // the earlier registration.
            this.availableViews = views;
        }

        private void InvokeViewSwitched(bool isStandardView)
        {
            if (this.ViewSwitched != null)
            {
                this.ViewSwitched(isStandardView);
            }
        }

        #endregion
    }
}
