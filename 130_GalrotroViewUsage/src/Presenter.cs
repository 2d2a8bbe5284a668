/*
 * Coordinates the usage view, its model, the locking model and a usage ribbon tab. On activation
 * it subscribes to model updates. A non-local view is then filled with the model's usages, while a
 * local-file view runs a connection check and shows the usage URL if it succeeds. Deactivation
 * unsubscribes and clears every toolbar provider, and the selected usage is passed to the ribbon
 * tool providers unless the view is locked. The same connection handlers also serve online-bill
 * requests from the view. The showOnlineBill and onlineBill fields carry a pending request from
 * ShowOnlineBill to whichever connection callback fires.
 */
using System;
using System.Collections.Generic;

using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;
using Galrotro.CommonDialogs;
using Galrotro.Resources;
using System.Windows.Forms;

namespace Galrotro.View.Usage
{
    internal sealed class Presenter : FunctionProviderBase<IUsageView, IUsageModel>
    {
        /// <summary>
        /// Created by ShowDisclaimer and disabled on its first tick, so each call shows the
        /// disclaimer once. Deactivate disables it so a pending dialog does not open after leaving.
        /// </summary>
        private Timer timerForDelayedDialog;

        private readonly ILockingModel lockingModel;

        /// <summary>
        /// Pending online-bill request, set by ShowOnlineBill and cleared by either connection
        /// callback. ConnectionSuccessful uses it to tell a bill request from a plain local-file
        /// check.
        /// </summary>
        private bool showOnlineBill;
        private string onlineBill;
        private readonly UsageRibbonTab usageRibbonTab;
        private readonly IEnumerable<IItemProvider<IUsage>> providers;
        private readonly IDisplayResolution displayResolutionProvider;

        public Presenter(IUsageView view, IUsageModel model, string displayName, ILockingModel lockingModel, IToolbar toolbar, IValidator validator, IOptionConverter converter, IDisplayResolution displayResolutionProvider)
            : base(view, model, displayName)
        {
            this.lockingModel = lockingModel;

            // Model actions
            this.Model.UsageSet += this.Model_UsageSet;
            // Locking requests from the model and changes in the locking model both run the same
            // lock check.
            this.Model.GetLocking += this.LockingChanged;

            // View actions
            this.View.ShowOnlineBill += this.ShowOnlineBill;

            // Locking actions
            this.lockingModel.LockingChanged += this.LockingChanged;

            // Browser
            this.showOnlineBill = false;
            this.onlineBill = string.Empty;

            // Toolbar
            this.displayResolutionProvider = displayResolutionProvider;
            // The ribbon tab serves as the presenter's Function and also supplies every tool that
            // the providers below wrap.
            this.Function = this.usageRibbonTab = new UsageRibbonTab(toolbar, validator, converter, this.displayResolutionProvider);

            IList<IItemProvider<IUsage>> list = new List<IItemProvider<IUsage>>();

            list.Add(new DisplayToolProvider(this.usageRibbonTab.LimitsRibbonGroup.DisplayTool));

            // Candidate values handed to the limit provider for each usage kind, each list in
            // ascending order.
            List<Int32> mobileLimits = new List<Int32>() { 1, 2, 4, 5, 10, 25, 50, 75, 100, 250, 500, 750, 1000 };
            List<Int32> broadbandLimits = new List<Int32>() { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 20, 30, 40, 50 };
            List<Int32> tvLimits = new List<Int32>() { 1, 2, 3, 4, 5, 10, 15, 20, 30, 40, 50, 60 };
            List<Int32> expireDates = new List<Int32>() { 1, 3, 6, 12, 24, 36, 48, 72, 96, 120, 168, 336, 504, 672, 744 };

            list.Add(new LimitToolProvider(this.usageRibbonTab.LimitsRibbonGroup.LimitLabelTool, this.usageRibbonTab.LimitsRibbonGroup.LimitTool, mobileLimits, broadbandLimits, tvLimits, expireDates));
            list.Add(new UnitsToolProvider(this.usageRibbonTab.LimitsRibbonGroup.UnitsLabelTool, this.usageRibbonTab.LimitsRibbonGroup.UnitsTool));
            list.Add(new DaySelectionToolProvider(this.usageRibbonTab.LimitsRibbonGroup.DaySelectionTool));
            list.Add(new Galrotro.Gui.View.Usage.PreventionToolProvider(this.usageRibbonTab.LimitsRibbonGroup.BlankLabelTool, this.usageRibbonTab.LimitsRibbonGroup.PreventionTool));
            list.Add(new WarningsToolProvider(this.usageRibbonTab.LimitsRibbonGroup.WarningsTool));
            list.Add(new ResetToolProvider(this.usageRibbonTab.DataRibbonGroup.ResetTool));

            this.providers = list;
        }

        #region From FunctionPresenterBase
        protected override void OnFunctionChanged(IFunction function)
        {
            base.OnFunctionChanged(function);
            // The base class handles the change first; a null function leaves nothing to show or
            // hide.
            if (function == null)
                return;
            function.Visible = this.Model.IsFunctionEnabled;
        }

        #endregion

        #region From ActivatablePresenterBase

        protected override void Activate()
        {
            // Subscribing here lets later view updates from the model rerun the same refresh as
            // activation.
            this.Model.UsageViewUpdated += this.Model_UsageViewUpdated;
            this.UpdateView();
            base.Activate();
        }

        private void Model_UsageViewUpdated()
        {
            this.UpdateView();
        }

        private void UpdateView()
        {
            // Connection handlers are removed first so that repeated UpdateView calls, such as
            // those from UsageViewUpdated, do not stack duplicate subscriptions.
            this.Model.ConnectionSuccessful -= this.ConnectionSuccessful;
            this.Model.ConnectionFailed -= this.ConnectionFailed;

            if (this.Model.ViewType != L0UsageViewType.LocalFile)
            {
                this.Model.SelectedUsageChanged += this.SelectedUsageChanged;
                this.Model.UsageRefresh();
                this.View.ShowUsages(this.Model.Usages);
                this.Model.UsageUpdated += this.UsageUpdated;
            }
            else
            {
                this.Model.ConnectionSuccessful += this.ConnectionSuccessful;
                this.Model.ConnectionFailed += this.ConnectionFailed;

                // The result arrives through ConnectionSuccessful, which shows the model's usage
                // URL, or through ConnectionFailed.
                this.Model.StartConnectionCheck();
            }
            this.ShowDisclaimer();
        }
        protected override void Deactivate()
        {
            base.Deactivate();

            if (timerForDelayedDialog != null)
                timerForDelayedDialog.Enabled = false;

            // Mirrors the subscriptions that UpdateView makes for views that are not local files.
            if (this.Model.ViewType != L0UsageViewType.LocalFile)
            {
                this.Model.SelectedUsageChanged -= this.SelectedUsageChanged;
                this.Model.UsageUpdated -= this.UsageUpdated;
            }

            this.Model.UsageViewUpdated -= this.Model_UsageViewUpdated;
            // Passing null clears the item held by every provider.
            this.InvokeProviders(null);
        }

        private void ShowDisclaimer()
        {
            if (this.Model.ShowDisclaimer == false)
                return;

            this.timerForDelayedDialog = new Timer();
            this.timerForDelayedDialog.Tick += new EventHandler(myTimer_Tick);
            // 1 second equals 1000, so 600 is the parameter
            // for 0.6 seconds waiting
            this.timerForDelayedDialog.Interval = 600;
            this.timerForDelayedDialog.Start();
        }

        /// <summary>
        /// The timer is disabled first so the dialog appears only once. The message owner is
        /// switched to the content control's parent for this call and restored afterwards.
        /// </summary>
        void myTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                this.timerForDelayedDialog.Enabled = false;
                IWin32Window originalHandle = DisplayMessages.MainHandle;
                DisplayMessages.MainHandle = ContentControl.Parent;
                Boolean isDontShowMeAgainSet;
                if (DisplayMessages.ShowInformationMessageOkBtn(Strings.BillGlossar, out isDontShowMeAgainSet))
                {
                    // The flag changes only when the dialog returns true. Choosing not to see it
                    // again also redraws the usages.
                    this.Model.ShowDisclaimer = !isDontShowMeAgainSet;

                    if (isDontShowMeAgainSet)
                        this.View.ShowUsages(this.Model.Usages);
                }
                DisplayMessages.MainHandle = originalHandle;
            }
            catch (Exception)
            {
            }

        }

        #endregion

        #region SelectedUsageChanged
        private void SelectedUsageChanged(IUsage usage)
        {
            // When LockView reports true, which LockingChanged also treats as disabling the
            // function, the providers keep their previous item.
            var multiuse = this.lockingModel.LockView("Usage");
            if (multiuse)
            {
                return;
            }

            this.InvokeProviders(usage);
        }
        #endregion

        /// <summary>
        /// Stores the bill value and starts a connection check. The model opens the bill only from
        /// ConnectionSuccessful, after the check succeeds.
        /// </summary>
        private void ShowOnlineBill(IUsage usage)
        {
            this.showOnlineBill = true;
            this.onlineBill = usage.OnlineBill;
            this.Model.ConnectionSuccessful += this.ConnectionSuccessful;
            this.Model.ConnectionFailed += this.ConnectionFailed;
            
            this.Model.StartConnectionCheck();
        }
        private void UsageUpdated(IUsage usage)
        {
            // Updates are ignored while the presenter is inactive.
            if(this.IsActive)   
                this.View.Update(usage);
        }

        private void Model_UsageSet()
        {
            // Example: an enabled function with no usage stays hidden.
            this.Function.Visible = this.Model.HasUsage && this.Model.IsFunctionEnabled;
        }

        #region LockingChanged
        private void LockingChanged()
        {
            // The view and ribbon tab are kept consistent with one lock check.
            this.Function.IsEnabled = this.lockingModel.LockView("Usage") == false;
            this.View.Enabled = this.Function.IsEnabled;
        }
        #endregion

        /// <summary>
        /// Both callbacks unsubscribe both handlers, so one check leads to one callback. With a
        /// pending bill request, the flag and value are reset around StartOnlineBill; otherwise the
        /// view shows the model's usage URL.
        /// </summary>
        private void ConnectionSuccessful()
        {
            this.Model.ConnectionSuccessful -= this.ConnectionSuccessful;
            this.Model.ConnectionFailed -= this.ConnectionFailed;

            if (this.showOnlineBill == true)
            {
                this.showOnlineBill = false;
                this.Model.StartOnlineBill(this.onlineBill);
                this.onlineBill = string.Empty;
            }
            else
                this.View.ShowUrl(this.Model.UsageUrl);
        }

        /// <summary>
        /// Drops any pending bill request, so a later successful check shows the usage URL instead.
        /// </summary>
        private void ConnectionFailed()
        {
            this.Model.ConnectionSuccessful -= this.ConnectionSuccessful;
            this.Model.ConnectionFailed -= this.ConnectionFailed;

            if (this.showOnlineBill == true)
            {
                this.showOnlineBill = false;
                this.onlineBill = string.Empty;
            }
        }

        /// <summary>
        /// Every provider receives the same usage, or null on deactivation.
        /// </summary>
        private void InvokeProviders(IUsage usage)
        {
            foreach (var provider in this.providers)
                provider.SetItem(usage);
        }
    }
}
