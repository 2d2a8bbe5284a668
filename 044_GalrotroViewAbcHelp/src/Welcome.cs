/*
 * The wizard's opening page, showing only the introduction text set in InitializeComponent under a
 * resolved title.
 */
using System.Windows.Forms;
using Galrotro.Contracts.View;
using Galrotro.Contracts.Model;
using Galrotro.View.Shared;
using Galrotro.Contracts.Common;
namespace Galrotro.View.AbcHelp
{
    internal sealed partial class Welcome : AbcHelpBase, IWizardView, IUserControl
    {
        public Welcome()
        {
            InitializeComponent();
            Title = Resources.StringsResolverProxy.GetString(Resources.Strings.Welcome);
        }

        /// <summary>
        /// Nothing here reads or writes Options, so this override and SetItemData are both empty.
        /// </summary>
        protected override void OnMagicItemChanged()
        {
        }

        #region IView Members
        public void SetItemData()
        {
        }
        #endregion
    }
}
