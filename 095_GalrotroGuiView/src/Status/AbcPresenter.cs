/*
 * Keeps the ABC ribbon group in step with the ABC, VPN and locking models. The constructor
 * captures a synchronization context, subscribes to model events and runs InitGroup once.
 * InitGroup posts a refresh that shows or hides the group and re-enables its tools. It then
 * applies the suspended or normal switching state, followed by the corporate VPN option, tooltips
 * and lock, in that order. Mode changes rerun the whole refresh, while corporate scenario and VPN
 * configuration changes only re-apply the VPN option, called directly rather than through the
 * context.
 */
namespace Galrotro.Gui.View.Status
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using Galrotro.Data;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.LogEngine;
    using Galrotro.Resources;

    internal sealed class AbcPresenter
    {
        readonly Logger logger;
        readonly IGroup group;
        readonly IAbcModel abcModel;
        readonly IVpnModel vpnModel;
        readonly IStateTool abcOffTool;
        readonly IStateTool abcOnTool;
        readonly IOptionTool corporateVpnOptionTool;
        readonly ITool corporateVpnTool;
        /// <summary>
        /// Only Prompt and Automatic have entries and Off has none, so every lookup must keep Off
        /// out.
        /// </summary>
        readonly IDictionary<SwitchingBehaviourMode, IStateTool> abcSwitchingBehaviourTools;
        readonly IOptionSet abcModeOptionSet;
        readonly ILockingModel lockingModel;

        public AbcPresenter(
            IAbcModel abcModel,
            IVpnModel vpnModel,
            ILockingModel lockingModel,
            IGroup group,
            IStateTool abcOffTool,
            IStateTool abcOnTool,
            IStateTool abcPromptTool,
            IStateTool abcAutomaticTool,
            IContainerTool corporateVpnTool,
            IOptionSet abcModeOptionSet)
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.ControllerUserInterface);
            this.lockingModel = lockingModel;
            // The VPN tool is a container, and its embedded custom tool is what receives the Yes
            // and No options.
            this.corporateVpnOptionTool = corporateVpnTool.CustomTool as IOptionTool;

            this.abcSwitchingBehaviourTools = new Dictionary<SwitchingBehaviourMode, IStateTool>
            {
                { SwitchingBehaviourMode.Prompt, abcPromptTool },
                { SwitchingBehaviourMode.Automatic, abcAutomaticTool }
            };

            this.abcOffTool = abcOffTool;
            this.abcOnTool = abcOnTool;
            this.corporateVpnTool = corporateVpnTool;

            this.abcModel = abcModel;
            this.vpnModel = vpnModel;
            this.group = group;
            this.abcModeOptionSet = abcModeOptionSet;

            // Must run before the event subscriptions and the first InitGroup, because InitGroup
            // posts to this context.
            InitializeSynchronizationContext();

            this.abcModel.AbcModeChanged += () => this.InitGroup();
            this.abcModel.CorporateScenarioChanged += () => this.ApplyCorporateVpnOption();
            this.vpnModel.VpnConfigurationChanged += () => this.ApplyCorporateVpnOption();

            this.InitGroup();
        }

        SynchronizationContext SynchronizationContext { get; set; }

        void InitGroup()
        {
            try
            {
                SendOrPostCallback sendToUi = state =>
                {
                    // Without ABC the group is hidden and the callback stops here, leaving every
                    // tool's state as it was.
                    this.group.Visible = this.abcModel.HasAbc;

                    if (!this.abcModel.HasAbc)
                    {
                        this.logger.Log(TraceLevel.Verbose, "No ABC");
                        return;
                    }

                    this.group.EnableTools(true);

                    if (this.abcModel.IsAbcSuspended)
                    {
                        this.ApplySuspendedState();
                    }
                    else
                    {
                        this.ApplyAbcState();
                    }

                    // Runs on every refresh as well as on its own events, so a mode change also
                    // refreshes the VPN tool's visibility and selection.
                    this.ApplyCorporateVpnOption();
                    this.ApplyTooltips();
                    // Called last so that a lock overrides any Enabled flags the mode methods have
                    // just set.
                    this.ApplyLock();
                };

                // Post returns at once; with the default context created when no UI context
                // exists, the callback runs on a thread-pool thread.
                this.SynchronizationContext.Post(sendToUi, null);
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        void ApplyLock()
        {
            bool lockRibbon = this.lockingModel.LockView("Status");
            
            // Locking only ever disables; tools are re-enabled at the start of each refresh,
            // before the mode state is applied.
            if (lockRibbon)
            {
                this.group.EnableTools(false);
            }
        }

        void ApplyTooltips()
        {
            // Picks the alternative Off tooltip key when the model reports a special mode change,
            // otherwise the plain one; both are resolved to text below.
            string abcOffToolTip = this.abcModel.HasSpecialModeChange ? Strings.AbcOffWlanLanOffTooltip : Strings.AbcOffTooltip;
            this.abcOffTool.Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcOffTooltipTitle);
            this.abcOffTool.Decoration.Tooltip = StringsResolverProxy.GetString(abcOffToolTip);
        }

        void ApplyCorporateVpnOption()
        {
            // Hidden unless a VPN is configured and the model has a corporate anchorpoint; the
            // options below are set even while hidden.
            bool visible = this.vpnModel.IsVpnConfigured && this.abcModel.HasCorporateAnchorpoint;
            this.corporateVpnTool.Visible = visible;

            try
            {
                // Yes and No always receive opposite flags, so exactly one is selected:
                // InCorporateScenario true gives Yes true and No false.
                this.corporateVpnOptionTool.SetOption(
                    new Option<YesNoOptions>(
                        YesNoOptions.Yes,
                        this.abcModel.InCorporateScenario));

                this.corporateVpnOptionTool.SetOption(
                    new Option<YesNoOptions>(
                        YesNoOptions.No,
                        !this.abcModel.InCorporateScenario));
            }
            catch (ArgumentException ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        void ApplyAbcState()
        {
            // In the normal state the mode option set may not have all its buttons up;
            // ApplySuspendedState sets the opposite.
            this.abcModeOptionSet.AllowAllUp = false;
            // Kept in a local because the Off case replaces it with the mode the On button would
            // use.
            SwitchingBehaviourMode mode = this.abcModel.SwitchingMode;
            this.logger.Log(TraceLevel.Info, "ApplyAbcState {0}", mode);

            switch (this.abcModel.SwitchingMode)
            {
                case SwitchingBehaviourMode.Prompt:
                case SwitchingBehaviourMode.Automatic:
                    this.abcOnTool.SetOption(new Option<SwitchingBehaviourMode>(this.abcModel.SwitchingMode, true));
                    this.EnableSwitchingBehaviourTool(true);
                    break;
                case SwitchingBehaviourMode.Off:
                    // Off presses the Off tool and disables the mode tools but still marks the On
                    // button's mode. For example, SwitchingMode Off with OnButtonSwitchingMode
                    // Prompt shows Prompt selected but disabled.
                    this.abcOffTool.SetOption(new Option<SwitchingBehaviourMode>(SwitchingBehaviourMode.Off, true));
                    this.EnableSwitchingBehaviourTool(false);
                    mode = this.abcModel.OnButtonSwitchingMode;
                    break;
                default:
                    this.logger.Log(TraceLevel.Warning, "Invalid SwitchingMode {0}", mode);
                    break;
            }

            // Off has no dictionary entry, so nothing is marked when the resulting mode is Off.
            if (mode != SwitchingBehaviourMode.Off)
            {
                var tool = this.abcSwitchingBehaviourTools[mode];
                tool.SetOption(new Option<SwitchingBehaviourMode>(mode, true));
            }

            // Only in full mode is the On button usable; otherwise the Off tool is forced pressed
            // and the mode tools are disabled, whatever the switch above chose.
            if (this.abcModel.IsAbcFullMode)
            {
                this.abcOnTool.Enabled = true;
                this.abcOffTool.AutoReset = false;
            }
            else
            {
                this.abcOnTool.Enabled = false;
                this.EnableSwitchingBehaviourTool(false);
                this.abcOffTool.SetOption(new Option<SwitchingBehaviourMode>(SwitchingBehaviourMode.Off, true));
                this.abcOffTool.AutoReset = true;
            }
        }

        /// <summary>
        /// Null entries are skipped, since the constructor stores whatever prompt and automatic
        /// tools it receives.
        /// </summary>
        void EnableSwitchingBehaviourTool(bool enabled)
        {
            foreach (var kvp in this.abcSwitchingBehaviourTools)
            {
                if (kvp.Value != null)
                {
                    kvp.Value.Enabled = enabled;
                }
            }
        }

        void ApplySuspendedState()
        {
            // With a special mode change, every mode button may be up and On is pressed with
            // Automatic. Each mode tool is marked only if it equals SwitchingMode, so
            // SwitchingMode Off leaves both up.
            if (this.abcModel.HasSpecialModeChange)
            {
                this.abcModeOptionSet.AllowAllUp = true;
                this.abcOnTool.SetOption(new Option<SwitchingBehaviourMode>(SwitchingBehaviourMode.Automatic, true));
                this.abcSwitchingBehaviourTools[SwitchingBehaviourMode.Prompt].SetOption(new Option<SwitchingBehaviourMode>(SwitchingBehaviourMode.Prompt, this.abcModel.SwitchingMode == SwitchingBehaviourMode.Prompt));
                this.abcSwitchingBehaviourTools[SwitchingBehaviourMode.Automatic].SetOption(new Option<SwitchingBehaviourMode>(SwitchingBehaviourMode.Automatic, this.abcModel.SwitchingMode == SwitchingBehaviourMode.Automatic));
            }
            else
            {
                // A suspension without a special mode change is shown exactly like the normal
                // state.
                this.ApplyAbcState();
            }
        }

        void InitializeSynchronizationContext()
        {
            this.SynchronizationContext = SynchronizationContext.Current;

            // If synchronizationContext is null, we're not in a UI thread. => Create a default context
            if (this.SynchronizationContext == null)
            {
                this.SynchronizationContext = new SynchronizationContext();
            }
        }
    }
}
