/*
 * Options page for choosing the account type. It sets a header image and title, hosts a selection
 * control in a single group, and passes the market-segment data straight through to and from that
 * control.
 */
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;

namespace Galrotro.Gui.View.Options.AccountType
{
    internal class AccountTypeSelectionPage : OptionPage, IAccountTypeView
    {
        private readonly AccountTypeSelectionOptionsControl accountTypeSelectionOptionsControl;

        internal AccountTypeSelectionPage()
        {
            // In design mode the constructor stops here, so the header is not set and the
            // selection control field stays null.
            if (DesignMode)
            {
                return;
            }

            Header.Image = Images.ImgOptionsAccountType;
            Header.Text = Strings.PageAccountTypeTitle;

            accountTypeSelectionOptionsControl = new AccountTypeSelectionOptionsControl();
            // Ampersands are stripped from the resource string before it becomes the group title.
            AddGroup(Strings.StringChangeAccountType.Replace("&", string.Empty)).SetContentControl(accountTypeSelectionOptionsControl);
        }

        public void Init()
        {
            
        }

        public IAccountAndMarketSegmentViewData MarketSegmentViewData
        {
            get { return accountTypeSelectionOptionsControl.MarketSegmentViewData; }
            set { accountTypeSelectionOptionsControl.MarketSegmentViewData = value; }
        }

        bool IView.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }
    }
}
