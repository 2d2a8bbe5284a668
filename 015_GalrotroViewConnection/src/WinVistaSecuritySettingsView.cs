/*
 * Base security-settings view that places four authentication checkboxes (PAP, CHAP, MS-CHAP v2
 * and logon) on the parent control and maps them to and from the Security flags of an
 * ISecuritySettings. CreateControls must run first, because Preset copies flags into the
 * checkboxes and UpdateSettings rebuilds the flags from them. A derived view overrides all three
 * methods and calls the base versions first, so its extra flags are added on top of these.
 */
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Data;
using Galrotro.Resources;
namespace Galrotro.View.Connection
{
    internal class WinVistaSecuritySettingsView : SecuritySettingsViewBase, ISecurityMobileConnectionProfileView
    {
        #region Controls

        protected CheckBox checkBoxMsV2;
        protected CheckBox checkBoxCHAP;
        protected CheckBox checkBoxPAP;
        protected CheckBox checkBoxMsLogon;

        #endregion

        #region CTOr

        public WinVistaSecuritySettingsView(Control parent)
            : base(parent)
        {
        }

        #endregion

        #region ISecurityMobileConnectionProfileView Members !!!

        public virtual void CreateControls()
        {
            // The logon box gets a fixed 395x56 area instead of sizing to its text; the other
            // three boxes stack upward at 30-pixel steps from y=80 to y=20.
            checkBoxMsLogon = CreateCheckBox(Strings.DevSecurityLogon, new Point(20, 110), new Size(395, 56));
            checkBoxMsV2 = CreateCheckBox(Strings.DevSecurityChapV2, new Point(20, 80));
            checkBoxCHAP = CreateCheckBox(Strings.DevSecurityChap, new Point(20, 50));
            checkBoxPAP = CreateCheckBox(Strings.DevSecurityPap, new Point(20, 20));

            // The boxes only appear once they are added to the parent's control collection.
            Parent.Controls.AddRange(new Control[] {checkBoxCHAP, checkBoxMsLogon, checkBoxMsV2, checkBoxPAP});
        }

        /// <summary>
        /// Each checkbox mirrors one flag; flags without a box in this view are handled by derived
        /// overrides.
        /// </summary>
        public virtual void Preset(ISecuritySettings securitySettings)
        {
            checkBoxPAP.Checked = IsSet(securitySettings, Security.PAP);
            checkBoxCHAP.Checked = IsSet(securitySettings, Security.CHAP);
            checkBoxMsV2.Checked = IsSet(securitySettings, Security.MS_CHAP_V2);
            checkBoxMsLogon.Checked = IsSet(securitySettings, Security.MS_Logon);
        }

        public virtual void UpdateSettings(ISecuritySettings securitySettings)
        {
            // Clearing first makes this a replacement, not a merge. For example, if Security was
            // PAP|CHAP and only CHAP is checked, the result is CHAP alone.
            securitySettings.Security = Security.None;
            securitySettings.Security |= checkBoxPAP.Checked ? Security.PAP : Security.None;
            securitySettings.Security |= checkBoxCHAP.Checked ? Security.CHAP : Security.None;
            securitySettings.Security |= checkBoxMsV2.Checked ? Security.MS_CHAP_V2 : Security.None;
            securitySettings.Security |= checkBoxMsLogon.Checked ? Security.MS_Logon : Security.None;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Builds through the auto-size overload, then turns AutoSize off so that the given size is
        /// kept rather than recomputed from the text.
        /// </summary>
        protected CheckBox CreateCheckBox(string text, Point location, Size size)
        {
            CheckBox checkBox = CreateCheckBox(text, location);
            checkBox.AutoSize = false;
            checkBox.Size = size;
            return checkBox;
        }

        protected CheckBox CreateCheckBox(string text, Point location)
        {
            // Top-left alignment of both the box and the text keeps the check mark level with the
            // first line when the text spans several lines.
            var checkBox = new CheckBox {Location = location, Text = text, CheckAlign = ContentAlignment.TopLeft, AutoSize = true, TextAlign = ContentAlignment.TopLeft, UseVisualStyleBackColor = true};
            return checkBox;
        }

        #endregion
    }
}
