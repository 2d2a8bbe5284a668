/*
 * Builds the ABC ribbon group: its caption, two state option sets and the tools placed in it. The
 * Off and On tools share one option set, and the Prompt and Automatic tools share the other, which
 * is exposed as AbcModeOptionSet. The switching options tool serves as the group's dialog box
 * launcher and is kept out of AllTools.
 */
using System.Collections.Generic;
using Galrotro.CommonDialogs;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
	internal class AbcRibbonGroup : Group
	{
		#region Constants...
		private const string KEY = "StatusRibbonTab.Abc";
		/// <summary>
		/// Option set keys extend the group key with a suffix.
		/// </summary>
		private const string KEY_ABC_OPTIONSET = "StatusRibbonTab.Abc.AbcOptionSet";
		private const string KEY_MODE_OPTIONSET = "StatusRibbonTab.Abc.ModeOptionSet";

		#endregion


		// -------------------------------------------------------------------------------------
		// Tools
		// -------------------------------------------------------------------------------------
		public AbcOffTool AbcOffTool { get; private set; }
		public AbcOnTool AbcOnTool { get; private set; }
		public AbcPromptTool AbcPromptTool { get; private set; }
		public AbcAutoTool AbcAutoTool { get; private set; }
		public WizardTool WizardTool { get; private set; }
		public CorporateVpnTool CorporateVpnTool { get; private set; }
		public HelpTool HelpTool { get; private set; }
		public AbcSwitchingOptionsTool AbcSwitchingOptionsTool { get; private set; }

		/// <summary>
		/// Exposes the option set shared by the Prompt and Automatic tools so a caller can change
		/// its settings, such as AllowAllUp.
		/// </summary>
		public IOptionSet AbcModeOptionSet { get; private set; }


		// -------------------------------------------------------------------------------------
		// C'tor
		// -------------------------------------------------------------------------------------
		public AbcRibbonGroup(IToolbar toolbar)
			: base(KEY)
		{
			Caption = StringsResolverProxy.GetString(Strings.StrABCGroup);

			// Built with false as third argument, unlike the mode set; it is passed to both the
			// Off and On tools.
			IOptionSet abcOptionSet = new StateOption(KEY_ABC_OPTIONSET, toolbar, false);
			AbcModeOptionSet = new StateOption(KEY_MODE_OPTIONSET, toolbar);

			AbcOffTool = new AbcOffTool(toolbar, abcOptionSet);
			AbcOnTool = new AbcOnTool(toolbar, abcOptionSet);
			AbcPromptTool = new AbcPromptTool(toolbar, AbcModeOptionSet);
			AbcAutoTool = new AbcAutoTool(toolbar, AbcModeOptionSet);
			WizardTool = new WizardTool(toolbar);
			CorporateVpnTool = new CorporateVpnTool(toolbar);
			HelpTool = new HelpTool(toolbar);

			AbcSwitchingOptionsTool = new AbcSwitchingOptionsTool(toolbar);
			// The switching options tool is reached through the dialog box launcher, not through
			// AllTools.
			DialogBoxLauncher = AbcSwitchingOptionsTool;

			// Seven tools are listed; a new tool must be added here as well as created above to
			// appear in AllTools.
			AllTools = new List<ITool>
				{
					AbcOffTool,
					AbcOnTool,
					AbcPromptTool,
					AbcAutoTool,
					WizardTool,
					CorporateVpnTool,
					HelpTool,
				};
		}
	}
}
