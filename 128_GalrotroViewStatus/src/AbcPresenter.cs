/*
 * Keeps the ABC ribbon group's tools in step with the ABC, VPN and locking models. The constructor
 * stores the tools, subscribes to model change events and runs InitGroup once, so the group shows
 * the current state before any event fires. InitGroup sets visibility and picks the suspended or
 * normal presentation. It then refreshes the corporate VPN option, tooltips and lock, in that
 * order. A mode change reruns all of InitGroup, while corporate scenario and VPN configuration
 * changes refresh only the corporate VPN option.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Common;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.View;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Resources;

namespace Galrotro.View.Status
{
	internal sealed class AbcPresenter
	{
		private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.View);

		private readonly IGroup group;
		private readonly IAbcModel abcModel;
		private readonly IVpnModel vpnModel;
		private readonly IStateTool abcOffTool;
		private readonly IStateTool abcOnTool;
		private readonly IOptionTool corporateVpnOptionTool;
		private readonly ITool corporateVpnTool;
		private readonly IDictionary<SwitchingBehaviourMode, IStateTool> abcSwitchingBehaviourTools;
		private readonly IOptionSet abcModeOptionSet;
		private readonly ILockingModel lockingModel;

		public AbcPresenter(IAbcModel abcModel, IVpnModel vpnModel, ILockingModel lockingModel, IGroup group, IStateTool abcOffTool, IStateTool abcOnTool,
			IStateTool abcPromptTool, IStateTool abcAutomaticTool, IContainerTool corporateVpnTool, IOptionSet abcModeOptionSet)
		{
			this.lockingModel = lockingModel;
			// The option tool is the container's custom tool viewed as IOptionTool;
			// ApplyCorporateVpnOption sets the Yes/No options on it while the container itself
			// carries the visibility.
			corporateVpnOptionTool = corporateVpnTool.CustomTool as IOptionTool;
			// Only Prompt and Automatic have entries, so lookups keyed by a switching mode are
			// made only after Off has been ruled out.
			abcSwitchingBehaviourTools = new Dictionary<SwitchingBehaviourMode, IStateTool>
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
			// A mode change rebuilds the whole group; the two handlers below touch only the
			// corporate VPN tool, so tooltips and lock are not refreshed by them.
			this.abcModel.AbcModeChanged += (sender, e) => InitGroup();
			this.abcModel.CorporateScenarioChanged += (sender, e) => ApplyCorporateVpnOption();
			this.vpnModel.VpnConfigurationChanged += (sender, e) => ApplyCorporateVpnOption();

			// Initial sync; without it the tools would keep their defaults until the first model
			// event.
			InitGroup();
		}


		// -------------------------------------------------------------------------------------
		// Apply changes onto condition that model has changed
		// -------------------------------------------------------------------------------------
		private void InitGroup()
		{
			// Any exception during the rebuild is logged rather than thrown, so it never leaves an
			// event handler; a failure midway leaves the later steps unapplied.
			try
			{
				group.Visible = abcModel.HasAbc;
				// Once the group is hidden nothing else is updated, so tools, tooltips and lock
				// keep whatever state they last had.
				if (abcModel.HasAbc == false)
				{
					logger.Log(TraceLevel.Verbose, "No ABC");
					return;
				}

				// Tools are re-enabled on every rebuild because an earlier ApplyLock may have
				// disabled them; ApplyLock runs last so a lock still takes effect.
				group.EnableTools(true);

				if (abcModel.IsAbcSuspended)
				{
					// Seamless handover required ?
					ApplySuspendedState();
				}
				else
				{
					ApplyAbcState();
				}

				ApplyCorporateVpnOption();
				ApplyTooltips();
				ApplyLock();
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}

		private void ApplyLock()
		{
			// A true result from LockView for the Status view disables every tool in the group;
			// false leaves the enabled state set by InitGroup.
			bool lockStatus = lockingModel.LockView(ViewNameEnum.Status.ToString());
			if (lockStatus)
			{
				group.EnableTools(false);
			}
		}

		private void ApplyTooltips()
		{
			// When the model reports a special mode change, the Off tool gets the WLAN/LAN-off
			// tooltip text instead of the plain one; both keys are resolved to display text
			// through StringsResolverProxy.
			string abcOffTooltip = abcModel.HasSpecialModeChange 
				? Strings.AbcOffWlanLanOffTooltip 
				: Strings.AbcOffTooltip;

			abcOffTool.Decoration.TooltipTitle = StringsResolverProxy.GetString(Strings.AbcOffTooltipTitle);
			abcOffTool.Decoration.Tooltip = StringsResolverProxy.GetString(abcOffTooltip);
		}

		private void ApplyCorporateVpnOption()
		{
			// The tool shows only when a VPN is configured and ABC has a corporate anchor point,
			// yet the options below are updated even while it is hidden.
			bool visible = vpnModel.IsVpnConfigured && abcModel.HasCorporateAnchorpoint;
			corporateVpnTool.Visible = visible;
	
			try
			{
				// Yes and No are set as complements, e.g. InCorporateScenario true selects Yes and
				// clears No; an ArgumentException from either call is logged and the visibility
				// set above stays.
				corporateVpnOptionTool.SetOption(new Option<YesNoOptions>(YesNoOptions.Yes, abcModel.InCorporateScenario));
				corporateVpnOptionTool.SetOption(new Option<YesNoOptions>(YesNoOptions.No, !abcModel.InCorporateScenario));
			}
			catch (ArgumentException ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}


		// -------------------------------------------------------------------------------------
		// Normal state
		// -------------------------------------------------------------------------------------
		private void ApplyAbcState()
		{
			// The normal state keeps one mode button pressed; the suspended path sets AllowAllUp
			// to true instead.
			abcModeOptionSet.AllowAllUp = false;
			SwitchingBehaviourMode switchingMode = abcModel.SwitchingMode;
			logger.Log(TraceLevel.Info, "ApplyAbcState {0}", switchingMode);

			switch (switchingMode)
			{
				case SwitchingBehaviourMode.Prompt:
				case SwitchingBehaviourMode.Automatic:
					// Set the SwitchingBehaviour filled mode on the GetOff Tool
					abcOnTool.SetOption(new Option<SwitchingBehaviourMode>(abcModel.SwitchingMode, true));
					EnableSwitchingBehaviourTool(true);
					break;

				case SwitchingBehaviourMode.Off:
					abcOffTool.SetOption(new Option<SwitchingBehaviourMode>(SwitchingBehaviourMode.Off, true));
					EnableSwitchingBehaviourTool(false);
					// With ABC off, the mode remembered for the On button is used so its Prompt or
					// Automatic button still shows selected while disabled; if that mode is Off
					// too, no mode button is set.
					switchingMode = abcModel.OnButtonSwitchingMode;
					break;

				default:
					logger.Log(TraceLevel.Warning, "Invalid SwitchingMode {0}", switchingMode);
					break;
			}

			// E.g. model mode Off with OnButtonSwitchingMode Automatic reaches here as Automatic
			// and selects the Automatic tool.
			if (switchingMode != SwitchingBehaviourMode.Off)
			{
				IStateTool switchingBehaviourTool = abcSwitchingBehaviourTools[switchingMode];
				switchingBehaviourTool.SetOption(new Option<SwitchingBehaviourMode>(switchingMode, true));
			}

			// In full mode On is selectable and Off keeps its state; otherwise Off is forced and
			// the mode buttons are disabled whatever the switch above did.
			if (abcModel.IsAbcFullMode)
			{
				abcOnTool.Enabled = true;
				abcOffTool.AutoReset = false;
			}
			else
			{
				// Disable selecting this tool in manual-only modes.
				abcOnTool.Enabled = false;
				EnableSwitchingBehaviourTool(false);
				abcOffTool.SetOption(new Option<SwitchingBehaviourMode>(SwitchingBehaviourMode.Off, true));
				abcOffTool.AutoReset = true;	// Always displayed as 'off'-state if disabled
			}
		}

		/// <summary>
		/// Entries are null-checked because the constructor stores the prompt and automatic tools
		/// exactly as passed.
		/// </summary>
		private void EnableSwitchingBehaviourTool(bool enabled)
		{
			foreach (var kvp in abcSwitchingBehaviourTools)
			{
				if(kvp.Value != null)
					kvp.Value.Enabled = enabled;
			}
		}


		// -------------------------------------------------------------------------------------
		// Seamless Handover State
		// -------------------------------------------------------------------------------------
		private void ApplySuspendedState()
		{
			// With a special mode change, On is forced to the Automatic option to show suspension
			// and each mode button is pressed only if it matches SwitchingMode; AllowAllUp lets
			// both stay unpressed, e.g. when SwitchingMode is Off.
			if (abcModel.HasSpecialModeChange)
			{
				// On=Suspend,  Off=NoChange
				// PROMPT=Ask,  AUTO=Obey

				abcModeOptionSet.AllowAllUp = true;
				abcOnTool.SetOption(new Option<SwitchingBehaviourMode>(SwitchingBehaviourMode.Automatic, true));	// Force a suspend-state
				abcSwitchingBehaviourTools[SwitchingBehaviourMode.Prompt].SetOption(
					new Option<SwitchingBehaviourMode>(SwitchingBehaviourMode.Prompt, abcModel.SwitchingMode == SwitchingBehaviourMode.Prompt));
				abcSwitchingBehaviourTools[SwitchingBehaviourMode.Automatic].SetOption(
					new Option<SwitchingBehaviourMode>(SwitchingBehaviourMode.Automatic, abcModel.SwitchingMode == SwitchingBehaviourMode.Automatic));
			}
			else
			{
				// Visual representation is Off
				ApplyAbcState();
			}
		}
	}
}
