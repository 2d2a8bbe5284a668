/*
 * Coordinates the presenters shown as tabs in the advanced form and tracks which one is active.
 * The constructor builds the tabs from the plugin list and joins three event sources: the view's
 * select and unselect events, the GUI model's SetControlTo and power-state events, and the
 * switching presenter's BeforeViewSwitched. Activating a presenter first deactivates every
 * presenter that reports itself active. Before a view switch, a suspendable active presenter is
 * resumed when the advanced view is the target and suspended otherwise. When the target is the
 * advanced view, the first visible function is then selected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;

namespace Galrotro.View.AdvancedView
{
    /// <summary>
    /// UI view presenter of meins Galrotro application
    /// </summary>

    internal sealed class MainPresenter
    {
        #region member variables

        private readonly IAdvancedView advancedView;

        private readonly IGuiModel guiModel;

        private readonly IList<IPresenter> presenters;

        private readonly ISwitchingPresenter switchingPresenter;

        private readonly IFormClosingHandler formClosingHandler;

        private IPresenter activePresenter;

        #endregion

        #region lifecycle methods

        public MainPresenter(ISwitchingPresenter switchingViewsPresenter, IGuiModel model, IList<IPresenter> plugins, IPresenter selected, IEnumerable<IMenuItemTool> context, IJumpListFilter jumpListFilter, IFormClosingHandler formClosingHandler)
        {
            switchingPresenter = switchingViewsPresenter;

            switchingPresenter.BeforeViewSwitched += switchingPresenter_BeforeViewSwitched;

            // The advanced form must implement IAdvancedView, or construction stops with an
            // ArgumentNullException naming the switching presenter parameter.
            advancedView = switchingViewsPresenter.AdvancedView as IAdvancedView;
            if (advancedView == null)
            {
                throw new ArgumentNullException("switchingViewsPresenter");
            }

            advancedView.Header = model.Title;

            presenters = plugins;
            this.formClosingHandler = formClosingHandler;

            switchingPresenter.GenerateJumpListCollection(jumpListFilter.JumpListTools);

            InitializeAdvancedView(selected);

            // guiModel is assigned only after InitializeAdvancedView. The Load handler, which
            // reads it, runs when the form loads, and RegisterGuiModelEvents on the next line
            // needs it set.
            guiModel = model;
            RegisterGuiModelEvents(context);
        }

        #endregion

        #region switchingPresenter

        /// <summary>
        /// Deactivates each presenter whose IsActive is true, then activates the requested one and
        /// remembers it. A presenter that is already active is deactivated and then activated
        /// again.
        /// </summary>
        private void ActivatePresenter(IPresenter actPresenter)
        {
            foreach (var presenter in presenters)
            {
                if (presenter.IsActive)
                {
                    advancedView.DeactivatePresenter(presenter);
                }
            }

            advancedView.ActivatePresenter(actPresenter);

            activePresenter = actPresenter;
        }

        /// <summary>
        /// Re-runs activation of the remembered presenter whenever the power state changes; the
        /// bool argument is ignored. This does nothing until a selection or an index has set
        /// activePresenter.
        /// </summary>
        private void OnPowerStateChanged(bool notUsed)
        {
            if (activePresenter != null)
            {
                ActivatePresenter(activePresenter);
            }
        }

        /// <summary>
        /// Raised by the switching presenter before the current form is hidden, so suspend or
        /// resume acts on the presenter that is still active. For the advanced view, index 0 is
        /// then requested, and invisible functions are skipped.
        /// </summary>
        private void switchingPresenter_BeforeViewSwitched(L0StartupWindowType type)
        {
            SuspendOrResumePresenterBeforeSwitch(type);
            if (type == L0StartupWindowType.Advanced)
            {
                ActivatePresenterByIndex(0);
            }
        }

        private void SuspendOrResumePresenterBeforeSwitch(L0StartupWindowType startupWindowType)
        {
            // Only presenters that implement ISuspendableFunction are affected.
            var suspendableFunction = activePresenter as ISuspendableFunction;
            if (suspendableFunction == null)
            {
                return;
            }

            if (startupWindowType == L0StartupWindowType.Advanced)
            {
                suspendableFunction.Resume();
            }
            else
            {
                suspendableFunction.Suspend();
            }
        }

        #endregion

        #region advancedView eventing

        /// <summary>
        /// Tabs are generated and the view initialized before the initially selected presenter is
        /// activated. That first activation calls the view directly and leaves activePresenter
        /// unset.
        /// </summary>
        private void InitializeAdvancedView(IPresenter selected)
        {
            advancedView.GenerateTabs(presenters);
            advancedView.Init();
            advancedView.ActivatePresenter(selected);

            advancedView.PresenterSelected += advancedView_PresenterSelected;
            advancedView.PresenterUnselected += advancedView_PresenterUnselected;
            advancedView.RegisterEvents();

            // The closing handler receives the FormClosingEventArgs, including their Cancel flag.
            advancedView.FormClosing += (sender, e) => formClosingHandler.ProcessFormClosing(e);
            advancedView.Load += advancedView_Load;
        }

        #endregion

        private void RegisterGuiModelEvents(IEnumerable<IMenuItemTool> context)
        {
            guiModel.SetControlTo += guiModel_SetControlTo;
            guiModel.PowerStateChanged += OnPowerStateChanged;
            // The model gets its notification icon and items from the advanced view, built from
            // the context menu tools.
            guiModel.NotificationIcon = advancedView.NotificationIcon;
            guiModel.NotificationItems = advancedView.GenerateNotificationItem(context);
        }

        private void guiModel_SetControlTo(int index)
        {
            ActivatePresenterByIndex(index);
        }

        /// <summary>
        /// Indexes outside 0..Count-1 return silently, as does a presenter that is not an
        /// IFunctionProvider. An invisible function logs a warning and moves on to the next index.
        /// For example, with [A hidden, B visible] and index 0, the method logs, recurses with 1
        /// and selects B. The recursion ends at the first visible function or at the end of the
        /// list. The function is selected by its key, and activePresenter is set without
        /// deactivating other presenters.
        /// </summary>
        private void ActivatePresenterByIndex(int index)
        {
            if (presenters.Count <= index)
            {
                return;
            }

            if (index < 0)
            {
                return;
            }

            var function = presenters[index] as IFunctionProvider;
            if (function == null)
            {
                return;
            }

            if (!function.Function.Visible)
            {
                UserInterfaceLog.GetLogger().Log(System.Diagnostics.TraceLevel.Warning, "Function at index {0} not visible, moving on.", index.ToString());
                ActivatePresenterByIndex(++index);
                return;
            }

            advancedView.SetSelectedFunction(function.Function.Key);
            activePresenter = presenters[index];
        }

        private void advancedView_Load(object sender, EventArgs e)
        {
            // The model's FormLoading runs first; then the toolbar is minimized exactly when the
            // model says the toolbar is not visible.
            guiModel.FormLoading();
            advancedView.Toolbar.IsMinimized = !guiModel.ToolbarVisible;
            advancedView.Text = guiModel.ApplicationName;
        }

        private void advancedView_PresenterUnselected(IPresenter presenter)
        {
            advancedView.DeactivatePresenter(presenter);
        }

        private void advancedView_PresenterSelected(IPresenter presenter)
        {
            ActivatePresenter(presenter);
        }
    }
}
