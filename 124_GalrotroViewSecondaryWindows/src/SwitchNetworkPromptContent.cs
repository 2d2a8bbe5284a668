/*
 * Builds the body of the network-switch prompt. The constructor swaps the designer texts for
 * resource strings, and SetReason must then be called with the prompt reason flags to pick the
 * texts and visibility of the existing-connection and new-connection labels. The reason is treated
 * as a bit set: each label checks two flags and shows a combined text, a single-flag text, or
 * hides itself when neither flag is set.
 */
using Galrotro.Resources;
namespace Galrotro.View.SecondaryWindows
{
    using System.Windows.Forms;
    using Galrotro.Core.Contracts;

    /// <summary>
    /// Content for prompt window giving the user information on what will happen should the 
    /// level ABC connection manager change network.
    /// </summary>
    public partial class SwitchNetworkPromptContent : FlowLayoutPanel
    {
        public SwitchNetworkPromptContent()
        {
            InitializeComponent();

            labelClosesExistingConnection.Text = Strings.SwNetworkCloseExisting;
            labelSwitchAnyway.Text = Strings.SwNetworkConfirmation;
            labelExistingConnection.Text = Strings.SwNetworkExistingConnection;
        }

        /// <summary>
        /// Safe to call again with a new reason, because each helper sets Visible to true before
        /// choosing, so a label hidden by an earlier call can reappear.
        /// </summary>
        public void SetReason(L2AbcPromptReason reason)
        {
            SetReasonForExistingConnection(reason);
            SetReasonForNewConnection(reason);
        }

        private void SetReasonForExistingConnection(L2AbcPromptReason reason)
        {
            bool transfer = IsReason(reason, L2AbcPromptReason.Transfer);
            bool webSession = IsReason(reason, L2AbcPromptReason.WebSession);

            labelExistingConnection.Visible = true;
            // For example, Transfer|WebSession selects the combined text, Transfer alone selects
            // the transfer-only text, and a reason with neither flag hides the label.
            if (transfer && webSession)
            {
                labelExistingConnection.Text = Strings.SwNetworkTransferAndVpnWillStop;
            }
            else if (transfer)
            {
                labelExistingConnection.Text = Strings.SwNetworkTransferOnlyWillStop;
            }
            else if (webSession)
            {
                labelExistingConnection.Text = Strings.SwNetworkVpnOnlyWillStop;
            }
            else
            {
                labelExistingConnection.Visible = false;
            }
        }

        private void SetReasonForNewConnection(L2AbcPromptReason reason)
        {
            bool roaming = IsReason(reason, L2AbcPromptReason.Roaming);
            // This checks NewWebSession, a different flag from the WebSession flag tested for the
            // existing connection.
            bool webSession = IsReason(reason, L2AbcPromptReason.NewWebSession);

            labelNewConnectionDetails.Visible = true;
            if (roaming && webSession)
            {
                // The combined and web-session texts go through StringsResolverProxy.GetString,
                // while the roaming-only text is used directly.
                labelNewConnectionDetails.Text = StringsResolverProxy.GetString(Strings.SwNetworkIsRoamingWebSessionsConnection);
            }
            else if (roaming)
            {
                labelNewConnectionDetails.Text = Strings.SwNetworkIsRoamingNetwork;
            }
            else if (webSession)
            {
                labelNewConnectionDetails.Text = StringsResolverProxy.GetString(Strings.SwNetworkIsWebSessionsConnection);
            }
            else
            {
                labelNewConnectionDetails.Visible = false;
            }
        }

        private bool IsReason(L2AbcPromptReason promptReason, L2AbcPromptReason test)
        {
            // This is true when promptReason shares any bit with test. For example, a reason of
            // Roaming|Transfer tested against Roaming is true, and tested against NewWebSession is
            // false.
            return ((promptReason & test) != L2AbcPromptReason.None);
        }
    }
}
