/*
 * Lets the user pick an account type, contract or prepaid, and a market for it. Up to three
 * markets are shown as radio buttons and more than three in a list box. Callers pass in per-type
 * market lists, matching tooltip lists, the current market and flags, then call Init. Init picks
 * the list for the checked account type, fills the matching controls and preselects the stored
 * market. Toggling the contract button reruns Init, so the market controls follow the account
 * type. The Market getter reads back whichever control Init used, and falls back to the stored
 * value when none holds a choice.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.View.Shared;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.ManagedToolTip;

namespace Galrotro.View.Options
{
    /// <summary>
    /// Displays a account type and market.
    /// </summary>
    internal partial class AccountTypeControl : UserControlBase, IAccountTypeView, IView
    {
        /// <summary>
        /// Holds the three designer market buttons in top-down order, so a market's position in its
        /// list is the index of its button; filled in InitControls.
        /// </summary>
        private readonly RadioButton[] rdMarkets = new RadioButton[3];

        internal AccountTypeControl( string image )
            : base( image )
        {
            InitializeComponent();
            // InitControls must follow InitializeComponent, as it reads the designer-created
            // controls.
            InitControls();
        }

        /// <summary>
        /// Initializes this dialog box controls.
        /// </summary>
        private void InitControls()
        {
            rdMarkets[0] = rdM1;
            rdMarkets[1] = rdM2;
            rdMarkets[2] = rdM3;

            OptionsTitle = Galrotro.Resources.Strings.PageAccountTypeTitle;
            OptionsFirstTitle = Galrotro.Resources.Strings.PageAccountTypeSubTitle;

            optionsPageHeader.IconImage = iconImage;
            optionsPageHeader.Title = OptionsTitle;
            optionsPageHeader.FirstTitleVisible = false;
            optionsPageHeader.Location = headerLocation;

            // A '&' in Windows Forms text marks an access key; it is stripped so the label shows
            // the shared string without it.
            lbAccountTypes.Text = Galrotro.Resources.Strings.StringChangeAccountType.Replace( "&", string.Empty );
            rdContract.Text = Galrotro.Resources.Strings.StringChangeAccountTypeContract;
            rdPrepay.Text = Galrotro.Resources.Strings.StringChangeAccountTypePrepaid;
        }

        /// <summary>
        /// Show/Hide account types
        /// </summary>
        public bool HasAccountTypes
        {
            set
            {
                hasAccountTypes = value;
                // Hides the whole contract/prepaid table; the flow panel then lays the market
                // panel out without it.
                panelAccount.Visible = hasAccountTypes;
            }
        }

        /// <summary>
        /// Make the option to contract enable/disable.
        /// </summary>
        public bool HasContract
        {
            set
            {
                rdContract.Enabled = value;
            }
        }

        /// <summary>
        /// Make the option to prepaid enable/disable.
        /// </summary>
        public bool HasPrepaid
        {
            set
            {
                rdPrepay.Enabled = value;
            }
        }

        /// <summary>
        /// Show/Hide market selection
        /// </summary>
        public bool HasMarkets
        {
            set
            {
                hasMarkets = value;
                panelMarkets.Visible = hasMarkets;
            }
        }

        /// <summary>
        /// Gets or sets the selected account type.
        /// </summary>
        public AccountType AccountType
        {
            get
            {
                // Only the contract button maps to Handset; if prepaid or neither button is
                // checked, the result is Broadband.
                return ( rdContract.Checked ) ? 
                    AccountType.iPackage_Handset 
                    : AccountType.iPackage_Broadband;
            }

            set
            {
                // Any value other than Handset selects prepaid. Both buttons share panelAccount,
                // so checking one clears the other, and when that changes rdContract's state, its
                // CheckedChanged handler reruns Init.
                if ( value == AccountType.iPackage_Handset )
                {
                    rdContract.Checked = true;
                }
                else
                {
                    rdPrepay.Checked = true;
                }
            }
        }

        /// <summary>
        /// List of prepaid markets
        /// </summary>
        public IEnumerable<KeyValuePair<int, string>> MarketsPrepaid 
        { 
            set 
            {
                marketsPrepaid = value;
            } 
        }

        /// <summary>
        /// List of contract markets
        /// </summary>
        public IEnumerable<KeyValuePair<int, string>> MarketsContract 
        { 
            set 
            {
                marketsContract = value;
            } 
        }

        /// <summary>
        /// List of tooltips for the prepaid markets
        /// </summary>
        public List<string> MarketsPrepaidTooltip
        {
            set
            {
                marketsPrepaidTooltip = value;
            }
        }

        /// <summary>
        /// List of tooltips for the contract markets
        /// </summary>
        public List<string> MarketsContractTooltip
        {
            set
            {
                marketsContractTooltip = value;
            }
        }
        /// <summary>
        /// Gets or sets the market. Show the markets list, only if the number of markets is bigger than 1.
        /// Then hide and show the market selection segment.
        /// </summary>
        /// <value>The market.</value>
        public int Market 
        { 
            get
            {
                // Without markets, or when no control holds a choice, the value last set or stored
                // by Init is returned.
                if ( hasMarkets )
                {
                    if ( usesListbox )
                    {
                        // The list box holds MarktItem objects, so the key comes back from the
                        // selected item; with no selection the stored market stays.
                        MarktItem item = listboxMarkets.SelectedItem as MarktItem;

                        if ( item != null )
                        {
                            market = item.Key;
                        }
                    }
                    else
                    {
                        // Recomputes the list for the current account type, as Init does, to know
                        // how many radio buttons could hold a market.
                        markets = ( AccountType.iPackage_Handset == AccountType )
                        ? marketsContract
                        : marketsPrepaid;

                        marketsTooltip = ( AccountType.iPackage_Handset == AccountType )
                        ? marketsContractTooltip
                        : marketsPrepaidTooltip;

                        // Sets the ListBox and radio buttons with the
                        // market items available.
                        List<KeyValuePair<int, string>> items = new List<KeyValuePair<int, string>>( markets );

                        int count = items.Count;
                        // Capped at 3 because only three buttons exist; for example, five markets
                        // here gives count 3, so the loop never reads past rdMarkets.
                        if ( count > 3 )
                        {
                            count = 3;
                        }

                        for ( int i = 0; i < count; i++ )
                        {
                            if ( rdMarkets[i].Checked )
                            {
                                // Each visible button's Tag holds its KeyValuePair, set in
                                // ShowMarketSegmentsRadioButtons.
                                market = ( (KeyValuePair<int, string>)rdMarkets[i].Tag ).Key;
                                break;
                            }
                        }
                    }
                }

                return market;
            }
            set
            {
                // Only stores the value; the controls show it as the selection on the next Init.
                market = value;
            }
        }

        /// <summary>
        /// Sets the ListBox and radio buttons with the
        /// market items available.
        /// </summary>
        public void Init()
        {
            // Resets every market control first, so a rerun after an account-type change leaves no
            // buttons or list items from the previous list.
            listboxMarkets.Items.Clear();
            listboxMarkets.Enabled = false;
            listboxMarkets.Visible = false;
            flowSegments.Visible = false;
            foreach ( RadioButton rdMarket in rdMarkets )
            {
                rdMarket.Visible = false;
                rdMarket.Checked = false;
            }

            usesListbox = false;

            if ( hasMarkets )
            {
                markets = ( AccountType.iPackage_Handset == AccountType )
                    ? marketsContract
                    : marketsPrepaid;

                marketsTooltip = ( AccountType.iPackage_Handset == AccountType )
                ? marketsContractTooltip
                : marketsPrepaidTooltip;

                // Copying to a list gives the count; selectedIndex starts at -1 and the show
                // methods set it only if a market's key equals the stored market.
                List<KeyValuePair<int, string>> items = new List<KeyValuePair<int, string>>( markets );
                int selectedIndex = -1;

                // Only 1 market for this plan, do not show.
                if ( 1 >= items.Count )
                {
                    // With zero or one market, the market becomes 0 and the panel is hidden,
                    // ignoring any stored value.
                    market = 0;
                    panelMarkets.Visible = false;
                    return;
                }

                panelMarkets.Visible = true;

                // Example: three markets with keys 10, 20, 30 and stored market 20 use radio
                // buttons and check the second; four or more go to the list box.
                if ( items.Count < 4 )
                {
                    // Only 3 markets. Use radio buttons
                    ShowMarketSegmentsRadioButtons( selectedIndex );
                }
                else
                {
                    // More than 3 markets. Use list box.
                    ShowMarketSegmentsListBox( selectedIndex );
                }
            }
        }

        /// <summary>
        /// Shows the market segments list box.
        /// </summary>
        /// <param name="selectedIndex">Index of the selected.</param>
        private void ShowMarketSegmentsListBox( int selectedIndex )
        {
            listboxMarkets.Enabled = true;
            listboxMarkets.Visible = true;
            // Tells the Market getter to read the list box instead of the radio buttons.
            usesListbox = true;
            int itot = 0;
            // Position itot is the list index; for five markets with the stored key at the third
            // entry, selectedIndex ends as 2.
            foreach ( KeyValuePair<int, string> market2 in markets )
            {
                listboxMarkets.Items.Add( new MarktItem( market2.Key, market2.Value ) );

                if ( market2.Key == market )
                {
                    selectedIndex = itot;
                }

                itot++;
            }

            if ( -1 != selectedIndex )
            {
                listboxMarkets.SelectedIndex = selectedIndex;
                // The tooltip list is read at the same index as the market list, so it needs one
                // entry per market in the same order.
                ManagedToolTipHandler.Instance.ToolTip.SetToolTip( listboxMarkets, marketsTooltip[selectedIndex] );
            }
        }

        /// <summary>
        /// Shows the market segments radio buttons.
        /// </summary>
        /// <param name="selectedIndex">Index of the selected.</param>
        private void ShowMarketSegmentsRadioButtons( int selectedIndex )
        {
            flowSegments.Visible = true;
            int itot = 0;
            // Init calls this only with fewer than four markets, so itot stays within the three
            // buttons; the loop variable shadows the field, so this.market is the stored key.
            foreach ( KeyValuePair<int, string> market in markets )
            {
                rdMarkets[itot].Text = market.Value;
                rdMarkets[itot].Tag = market;
                rdMarkets[itot].Visible = true;

                ManagedToolTipHandler.Instance.ToolTip.SetToolTip( rdMarkets[itot], marketsTooltip[itot] );
  
                if ( market.Key == this.market )
                {
                    selectedIndex = itot;
                }

                itot++;
            }

            if ( -1 != selectedIndex )
            {
                // If no key matches, no button is checked and the Market getter falls back to the
                // stored value.
                rdMarkets[selectedIndex].Checked = true;
            }
        }

        # region UI events

        /// <summary>
        /// CheckedChanged fires on both check and uncheck, so any switch between contract and
        /// prepaid refills the market controls for the new type.
        /// </summary>
        private void rdContract_CheckedChanged( object sender, EventArgs e )
        {
            Init();
        }

        private void listboxMarkets_SelectedIndexChanged( object sender, EventArgs e )
        {
            // Guards index -1, which the list box reports when nothing is selected.
            if ( -1 != listboxMarkets.SelectedIndex )
            {
                ManagedToolTipHandler.Instance.ToolTip.SetToolTip( listboxMarkets, marketsTooltip[listboxMarkets.SelectedIndex] );
            }
        }

        #endregion UI events

        /// <summary>
        /// Wraps a market for the list box, which displays ToString, the market name, while Key
        /// carries the id back to the Market getter.
        /// </summary>
        private class MarktItem
        {
            private readonly int mkey;
            private readonly string mvalue;

            public MarktItem( int key, string value )
            {
                mkey = key;
                mvalue = value;
            }

            public int Key
            {
                get
                {
                    return this.mkey;
                }
            }

            public override string ToString()
            {
                return this.mvalue;
            }
        }

        #region Private fields

        private bool usesListbox;
        private bool hasAccountTypes;
        private bool hasMarkets;
        /// <summary>
        /// Stored market key, preselected by Init and returned when no control selection overrides
        /// it; Init sets it to 0 when at most one market exists.
        /// </summary>
        private int market;
        private IEnumerable<KeyValuePair<int, string>> marketsPrepaid;
        private IEnumerable<KeyValuePair<int, string>> marketsContract;
        private List<string> marketsPrepaidTooltip;
        private List<string> marketsContractTooltip;
        /// <summary>
        /// Set by Init to the contract or prepaid list for the current account type; the show
        /// methods and tooltip lookups read these two.
        /// </summary>
        private IEnumerable<KeyValuePair<int, string>> markets;
        private List<string> marketsTooltip;

        #endregion Private fields

        #region IView interface

        /// <summary>
        /// Explicit IView members forward to the control's own Visible and Enabled.
        /// </summary>
        bool Galrotro.Gui.Interfaces.View.IView.Visible
        {
            get
            {
                 return this.Visible;
            }

            set
            {
                 this.Visible = value;
            }
        }

        bool Galrotro.Gui.Interfaces.View.IView.Enabled
        {
            get
            {
                return this.Enabled;
            }

            set
            {
                this.Enabled = value;
            }
        }

        #endregion IView interface
    }

}
