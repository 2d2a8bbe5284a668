/*
 * A wizard page where the user turns a switching delay on and picks its length from a combo box,
 * using the shared Options object. SetDelayOptions loads Options into the check box and the combo,
 * and SetItemData writes the choice back. The combo gets its validator, limited to 0 through 1440,
 * in InitializeComponent.
 */
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Gui.View.AbcHelp;
using Galrotro.View.Commands;
using Galrotro.View.Shared;

namespace Galrotro.View.AbcHelp
{
    internal sealed partial class DelaySwitchingOptions : AbcHelpBase, IWizardView, IUserControl
    {
        private readonly IDelayOptionsModel model;

        public DelaySwitchingOptions(IDelayOptionsModel model)
        {
            InitializeComponent();

            Title = Resources.Strings.ABCHelpSwitchingBehavior;
            delayOption.Text = Resources.Strings.SwitchingDelay;
            labelDelayDescription.Text = Resources.StringsResolverProxy.GetString(Resources.Strings.DelaySwitchingDescription2);
            labelSelectionDescription.Text = Resources.StringsResolverProxy.GetString(Resources.Strings.DelaySwitchingDescription);

            // The combo is usable only while the box is ticked; SetDelayOptions sets Enabled again
            // itself because assigning an unchanged Checked value raises no CheckedChanged event.
            delayOption.CheckedChanged += (sender, e) => comboDelay.Enabled = delayOption.Checked;
            comboDelay.PreventWhenNewChanged += comboDelay_PreventWhenNewChanged;
            this.model = model;
        }

        void comboDelay_PreventWhenNewChanged(int preventWhenNew)
        {
            // The new value goes into Options first, so the list the model rebuilds next is made
            // for that value.
            Options.PreventWhenNew = preventWhenNew;
            SetDelayOptions();
        }

        protected override void OnMagicItemChanged()
        {
            SetDelayOptions();
        }

        private void SetDelayOptions()
        {
            delayOption.Checked = Options.DelayOption;
            comboDelay.Enabled = delayOption.Checked;
            comboDelay.SetDelayOptions(Options.PreventWhenNew, model.CreateDelayOptionsList(Options.PreventWhenNew));
        }

        #region IView Members
        public void SetItemData()
        {
            // Unticked stores 0; ticked casts the selected item to Option<int>, so any other item
            // type throws here.
            Options.PreventWhenNew = delayOption.Checked ? ((Option<int>)comboDelay.SelectedOption).TypedValue : 0;
        }
        #endregion
    }
}
