/*
 * Edits a mobile connection profile in a tabbed dialog with General, APN, IPv4 and WINS, IPv6 and
 * Security pages. The full constructor loads the profile into every page. It drops the IPv6 tab
 * when the core IP connection reports GUI IPv6 off, and drops the Security tab when its visibility
 * rule forbids it. OK writes each page back into the profile and closes. A ValidationException
 * instead keeps the dialog open and jumps to the tab holding the failing control. When the user
 * toggles IPv6, the change goes to the NIC data, and the toggle handler is re-attached only after
 * the NIC reports back through the captured UI context.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.CommonDialogs;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;

namespace Galrotro.View.Connection
{
    public partial class MobileConnectionProfileView : DialogFormBase
    {
        /// <summary>
        /// The profile the pages edit in place. The full constructor guarantees it is non-null; the
        /// short constructor leaves it null.
        /// </summary>
        private readonly IMobileConnectionProfile profile;
        private readonly IGuiVisible connectionSettingsSecurityVisible;

        /// <summary>
        /// Taken from the core instance provider and may be null; OnIpv6Enabled checks it before
        /// use.
        /// </summary>
        private IL2NicData ipNicData;
        /// <summary>
        /// Lets NIC status callbacks get back to the thread that built the form. Without a current
        /// context, the plain fallback runs posted work on the thread pool.
        /// </summary>
        private readonly SynchronizationContext syncContext;
        private readonly IProgressbarAdapter progressbarAdapter;
        private IIpConnection ipConnection;
        private readonly IDisplayResolution displayResolutionProvider;

        public MobileConnectionProfileView(IGuiVisibles guiVisibles, IDisplayResolution displayResolutionProvider)
        {
            this.syncContext = SynchronizationContext.Current ?? new SynchronizationContext();
            this.displayResolutionProvider = displayResolutionProvider;
            // These three pages take guiVisibles, so they are created before InitializeComponent,
            // which only lays them out and does not construct them.
            this.networkPage = new NetworkMobileConnectionProfileTabPage(guiVisibles);
            this.ipv4AndWinsSettingPage = new Ipv4AndWinsSettingTabPage(guiVisibles);
            this.ipv6SettingsTabPage = new Ipv6SettingsTabPage(guiVisibles);

            this.InitializeComponent();

            var buttons = new List<Button> { this.btnCancel, this.btnOK };
            this.ConfigureButtons(buttons);

            this.ShowIcon = false;
            this.Header = StringsResolverProxy.GetString(Strings.MobileSettingsDialog);
        }

        public MobileConnectionProfileView(IDisplayResolution displayResolutionProvider, IGuiVisibles guiVisibles, IMobileConnectionProfile profile,
            bool isVpnConfigured, bool hasCorporateAnchorpoint, Action openNetworkProperties, ICoreInstanceProvider coreInstanceProvider, IProgressbarAdapter progressbarAdapter)
            : this(guiVisibles, displayResolutionProvider)
        {
            if (profile == null)
                throw new ArgumentNullException("profile");

            this.displayResolutionProvider = displayResolutionProvider;
            this.progressbarAdapter = progressbarAdapter;
            this.profile = profile;
            // The VPN option appears only when a VPN is configured and there is no corporate
            // anchor point.
            this.generalPage.ShowVpn = isVpnConfigured && !hasCorporateAnchorpoint;
            // General
            this.generalPage.SetProfile(this.profile);
            
                // APN
                this.networkPage.SetProfile(profile);
                this.ipv4AndWinsSettingPage.SetProfile(profile);
                // IPv6
                this.ipv6SettingsTabPage.SetProfile(profile);
                // Adds to any existing subscribers rather than replacing them.
                this.ipv6SettingsTabPage.OpenNetworkProperties += openNetworkProperties;

                this.securityPage.SetProfile(this.profile);
                // Tab captions are replaced by each page's own Text, overriding the fixed captions
                // set at design time.
                this.tabPageGeneral.Text = this.generalPage.Text;
                this.tabPageNetwork.Text = this.networkPage.Text;
                this.tabPageIpv4AndWinsSettings.Text = this.ipv4AndWinsSettingPage.Text;
                this.tabPageIpv6Settings.Text = this.ipv6SettingsTabPage.Text;
                this.tabPageSecurity.Text = this.securityPage.Text;
                this.ipNicData = coreInstanceProvider.GetInstanceOf<IL2NicData>();
                this.ipConnection = coreInstanceProvider.GetInstanceOf<IIpConnection>();
                // The tab is removed only when a connection exists and reports GUI IPv6 disabled.
                // A null connection keeps the tab and wires up its IPv6 state.
                if ((this.ipConnection != null) && (!this.ipConnection.GuiIp6Enabled))
                {   if (this.tabControl1.Controls.Contains(this.tabPageIpv6Settings))
                        this.tabControl1.Controls.Remove(this.tabPageIpv6Settings);
                }
                else
                {
                    this.SetIpv6Properties(profile);
                }
                
                var networkPreferenceOptions = this.profile.NetworkPreferenceOptions;
            if (guiVisibles != null)
            {
                // If guiVisibles or this entry is null, the Security tab stays.
                this.connectionSettingsSecurityVisible = guiVisibles["ConnectionSettingsSecurity"];
                if (this.connectionSettingsSecurityVisible != null)
                {
                    if (!this.connectionSettingsSecurityVisible.VisibleAllowed)
                    {
                        this.tabControl1.Controls.Remove(this.tabPageSecurity);
                    }
                }
            }
            
        }

        protected string Header
        {
            set
            {
                // The assigned value is passed through StringsResolverProxy.GetString before it
                // becomes the caption.
                this.Text = StringsResolverProxy.GetString(value);
            }
        }
        
        protected override void OnLoad(EventArgs e)
        {
            // Layout is suspended so the resize and button moves in SetSize settle in one pass.
            this.SuspendLayout();
            base.OnLoad(e);
            this.SetSize();
            this.ResumeLayout();
        }

        private void SetSize()
        {
            this.generalPage.SetFocus();
            // Space used by tab headers and borders: the control height minus its display area,
            // plus the form margin.
            int totalHeightOfTabPages = this.tabControl1.Height - this.tabControl1.DisplayRectangle.Height + this.Margin.Size.Height;

            // The tallest preferred height among all five pages, measured unconstrained. Pages
            // whose tabs were removed still count.
            var generalPageHeight = this.generalPage.GetPreferredSize(Size.Empty).Height;
            generalPageHeight =  Math.Max(generalPageHeight, this.networkPage.GetPreferredSize(Size.Empty).Height);

            generalPageHeight =  Math.Max(generalPageHeight, this.ipv4AndWinsSettingPage.GetPreferredSize(Size.Empty).Height);
            generalPageHeight =  Math.Max(generalPageHeight, this.ipv6SettingsTabPage.GetPreferredSize(Size.Empty).Height);

            generalPageHeight = Math.Max(generalPageHeight, this.securityPage.GetPreferredSize(Size.Empty).Height);
            int topOfBtnOK = 6;
            // Height reserved for the button strip. For example, a scale of 1.5 gives 52, since
            // the cast truncates 52.5.
            int heightOfButton = (int)(35 * this.displayResolutionProvider.GuiScaleFactor.Height);

            int dialogBorderHeight = this.Height - this.ClientSize.Height;
            int newFormHeight = dialogBorderHeight + totalHeightOfTabPages + generalPageHeight + heightOfButton;

            Screen scr = Screen.FromControl(this);
            int availableScreenHeight = scr.WorkingArea.Height;

            // Example: a 900 px form on an 800 px working area shrinks the page height by 100 and
            // the form to 800. The AutoScroll pages then scroll their content.
            if (newFormHeight > availableScreenHeight)
            {
                generalPageHeight = generalPageHeight - (newFormHeight - availableScreenHeight);
                newFormHeight = availableScreenHeight;
            }

            this.tabControl1.Height = totalHeightOfTabPages + generalPageHeight;
            // Both buttons sit 6 px below the resized tab control.
            this.btnOK.Top = this.btnCancel.Top = this.tabControl1.Bottom + topOfBtnOK;
            this.Height = newFormHeight;

            this.EnsureFormInDesktopBounds();
        }

        private void SetIpv6Properties(IMobileConnectionProfile profile)
        {
            try
            {
              // The page's IPv6 flag is seeded from the access point's EnableIpv6.
              this.ipv6SettingsTabPage.Ipv6Enabeld = profile.AccessPoint.EnableIpv6;
              this.ipv6SettingsTabPage.EnableIpv6Settings(profile.AccessPoint.EnableIpv6);
              // If reading the access point throws, the exception is swallowed and this handler is
              // never attached.
              this.ipv6SettingsTabPage.OnIpv6Enabled += new EventHandler(OnIpv6Enabled);
            }
            catch 
            {
            }
        }

        private void ButtonOkClick(object sender, EventArgs e)
        {
            try
            {
                // Pages are written in order. A ValidationException stops the rest, and pages
                // already written keep their changes in the profile.
                this.generalPage.UpdateProfile(this.profile);
					this.networkPage.UpdateProfile(this.profile);
                    this.ipv4AndWinsSettingPage.UpdateProfile(this.profile);
                    this.ipv6SettingsTabPage.UpdateProfile(this.profile, this.ipConnection);
                this.securityPage.UpdateProfile(this.profile);
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (ValidationException vEx)
            {
                // Security is matched by its tab page, the others by their inner page. A control
                // found in none of them yields null.
                TabPage tabPage = this.FindTabPage(vEx.ValidatedControl);
                this.tabControl1.SelectedTab = tabPage;
                vEx.ValidatedControl.Focus();
                DisplayMessages.DisplayWarningMessage(vEx.Message);
            }
        }

        private TabPage FindTabPage(Control control)
        {
            if (this.tabPageSecurity.Contains(control))
                return this.tabPageSecurity;
            if (this.generalPage.Contains(control))
                return this.tabPageGeneral;
            if (this.networkPage.Contains(control))
                return this.tabPageNetwork;
            if (this.ipv4AndWinsSettingPage.Contains(control))
                return this.tabPageIpv4AndWinsSettings;
            if(this.ipv6SettingsTabPage.Contains(control))
                return this.tabPageIpv6Settings;

            return null;
        }

        private void ButtonCancelClick(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void OnSetIpv6Enabled(object sender, Ipv6StatusChangedEventArgs e)
        {
            // Runs once per NIC change: it unsubscribes itself, then re-attaches the page's toggle
            // handler on the captured context.
            this.ipNicData.Ipv6StatusChanged -= this.OnSetIpv6Enabled;
            this.syncContext.Post((state) =>
            {
                this.ipv6SettingsTabPage.OnIpv6Enabled += this.OnIpv6Enabled;
            }, null);
        }

        private void OnIpv6Enabled(object sender, EventArgs e)
        {
            // Detaching here ignores further toggles until the NIC confirms. When ipNicData is
            // null, the handler stays detached.
            this.ipv6SettingsTabPage.OnIpv6Enabled -= this.OnIpv6Enabled;
            if (this.ipNicData != null)
            {
                this.ipNicData.Ipv6StatusChanged += this.OnSetIpv6Enabled;
                this.ipNicData.ChangeIpv6InWindows(this.ipv6SettingsTabPage.Ipv6Enabeld);
            }
        }
    }
}
