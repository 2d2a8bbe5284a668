using System.Windows.Forms;
using Galrotro.Resources;

namespace Galrotro.View.SecondaryWindows
{
    internal sealed partial class CreateOrEditWlanProfile
    {
        private readonly int displayResolutionHeight;

        public TextBox Ssid
        {
            get { return textBoxSsid; }
        }

        public RadioButton PreferredWlan
        {
            get { return radioButtonPreferredWlan; }
        }

        public RadioButton OtherWlan
        {
            get { return radioButtonOtherWlan; }
        }

        public ComboBox ConnectionType
        {
            get { return comboBoxConnectionType; }
        }

        public ComboBox ConnectionMode
        {
            get { return comboBoxConnectionMode; }
        }

        public ComboBox SecurityType
        {
            get { return comboBoxSecurityType; }
        }

        public ComboBox EncryptionType
        {
            get { return comboBoxEncryptionType; }
        }

        public CheckBox StartVpn
        {
            get { return checkBoxStartVpn; }
        }

        public ComboBox PasswordType
        {
            get { return comboBoxPasswordType; }
        }

        public TextBox NetworkKey
        {
            get { return textBoxNetworkKey; }
        }

        public CheckBox ShowKey
        {
            get { return checkBoxShowKey; }
        }

        public Button Ok
        {
            get { return btnOK; }
        }

        public Label KeyTypeLabel
        {
            get { return labelKeyType; }
        }

        public Label NetworkKeyLabel
        {
            get { return labelNetworkKey; }
        }

        private void InitResources()
        {
            this.Text = StringsResolverProxy.GetString(Strings.WLanConnectionProperties);

            labelSSID.Text = Strings.SSID;
          
            labelPreferredWLan.Text = StringsResolverProxy.GetString(Strings.PreferredWLanExplained);
            labelOtherWLan.Text = StringsResolverProxy.GetString(Strings.OtherWLanExplained);
            labelConnectionType.Text = Strings.ConnectionType;
            labelConnectionMode.Text = Strings.ConnectionMode;
            labelAuthenticationType.Text = Strings.AuthenticationType;
            labelEncryptionType.Text = Strings.EncryptionType;
            labelNetworkKey.Text = Strings.NetworkKey;
            labelKeyType.Text = Strings.KeyType;
            checkBoxStartVpn.Text = Strings.StartVpnAutomatically;
            checkBoxShowKey.Text = Strings.DisplayPassword;
            grpPreference.Text = Strings.StrNetworkPreference;
            grpSecurity.Text = Strings.StringSecurity;

            radioButtonOtherWlan.Text = StringsResolverProxy.GetString(Strings.OtherWlan);
            radioButtonPreferredWlan.Text = StringsResolverProxy.GetString(Strings.PreferredWlan);

            base.ConfigureButtons(new System.Collections.Generic.List<System.Windows.Forms.Button>(2) { this.btnCancel, this.btnOK });
        }

        private void OnCancelClick(object sender, System.EventArgs e)
        {
            Close();
        }

        internal CreateOrEditWlanProfile()
        {
            this.displayResolutionHeight = SystemInformation.PrimaryMonitorSize.Height;
            this.InitializeComponent();
            this.InitResources();

            this.btnCancel.Click += new System.EventHandler(this.OnCancelClick);
        }
    }
}
