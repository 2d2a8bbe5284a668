/*
 * Extends the base security view with three more authentication checkboxes (SPAP, MS-CHAP and old
 * MS-CHAP) and moves the inherited logon checkbox down to make room. Each override calls the base
 * version first. Base CreateControls must build checkBoxMsLogon before it can be moved. Base
 * UpdateSettings resets Security to None before these flags are ORed in, so the result reflects
 * all seven boxes. CreateControls must run before Preset or UpdateSettings, which read the
 * checkbox fields.
 */
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Data;
using Galrotro.Resources;
namespace Galrotro.View.Connection
{
    internal sealed class LowerWinSecuritySettingsView : WinVistaSecuritySettingsView, ISecurityMobileConnectionProfileView
    {
        private CheckBox checkBoxSPAP;
        private CheckBox checkBoxOldMS;
        private CheckBox checkBoxMS;

        public LowerWinSecuritySettingsView(Control parent)
            : base(parent)
        {
        }

        #region ISecurityMobileConnectionProfileView Members !!!

        public override void CreateControls()
        {
            base.CreateControls();
            // Indented to x=60 under the MS-CHAP box, with a fixed size instead of auto-sizing.
            checkBoxOldMS = CreateCheckBox(Strings.DevSecurityOldChap, new Point(60, 140), new Size(343, 30));
            checkBoxMS = CreateCheckBox(Strings.DevSecurityMsChap, new Point(20, 110));
            checkBoxSPAP = CreateCheckBox(Strings.DevSecuritySpap, new Point(20, 180));
            // The base places the logon box at y=110, which MS-CHAP now takes, so it moves to
            // y=220 below SPAP at y=180.
            checkBoxMsLogon.Location = new Point(20, 220);
            
            Parent.Controls.AddRange(new Control[] { checkBoxMS, checkBoxOldMS, checkBoxSPAP });
        }

        public override void Preset(ISecuritySettings securitySettings)
        {
            base.Preset(securitySettings);
            // Base Preset has already set the four inherited boxes; this adds only the three new
            // flags.
            checkBoxSPAP.Checked = IsSet(securitySettings, Security.SPAP);
            checkBoxMS.Checked = IsSet(securitySettings, Security.MS_CHAP);
            checkBoxOldMS.Checked = IsSet(securitySettings, Security.MS_CHAP_OLD);
        }

        public override void UpdateSettings(ISecuritySettings securitySettings)
        {
            base.UpdateSettings(securitySettings);
            // The base call has already cleared and set its own flags, so these ORs only add; an
            // unchecked box ORs in None and leaves the value unchanged.
            securitySettings.Security |= checkBoxSPAP.Checked ? Security.SPAP : Security.None;
            securitySettings.Security |= checkBoxMS.Checked ? Security.MS_CHAP : Security.None;
            securitySettings.Security |= checkBoxOldMS.Checked ? Security.MS_CHAP_OLD : Security.None;
        }

        #endregion
    }
}
