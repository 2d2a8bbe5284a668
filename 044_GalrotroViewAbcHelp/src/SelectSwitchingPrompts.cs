/*
 * A wizard page with one prompt check box whose flag is OutsideHomezone; it loads Options.Prompts
 * into the box and writes the box's flags back through the PromptOptions property.
 */
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Gui.View.AbcHelp;
using Galrotro.View.Shared;

namespace Galrotro.View.AbcHelp
{
    internal sealed partial class SelectSwitchingPrompts : AbcHelpBase, IWizardView, IUserControl
    {
        public SelectSwitchingPrompts()
        {
            InitializeComponent();
            Title = Resources.Strings.ABCHelpPrompt;
            labelDescription.Text = Resources.StringsResolverProxy.GetString(Resources.Strings.PromptABCDescription);
            checkBoxConnectingOutsideHomeZone.Text = Resources.StringsResolverProxy.GetString(Resources.Strings.StrPromptOutsideHomezone);
            // This replaces the None value set in InitializeComponent.
            checkBoxConnectingOutsideHomeZone.Value = PromptOptions.OutsideHomezone;
        }

        protected override void OnMagicItemChanged()
        {
            PromptOptions = Options.Prompts;
            // Visibility and ShouldShow both follow Options.ShowHomeZonePrompt, so the box and the
            // page appear together.
            checkBoxConnectingOutsideHomeZone.Visible = Options.ShowHomeZonePrompt;
        }

        public PromptOptions PromptOptions
        {
            get { return checkBoxConnectingOutsideHomeZone.Value; }
            // Writing calls SetChecked rather than replacing Value, so the box keeps
            // OutsideHomezone as its flag.
            set { checkBoxConnectingOutsideHomeZone.SetChecked(value); }
        }

        public override bool ShouldShow
        {
            get { return Options.ShowHomeZonePrompt; }
        }

        #region IView Members
        public void SetItemData()
        {
            Options.Prompts = PromptOptions;
        }
        #endregion
    }
}
