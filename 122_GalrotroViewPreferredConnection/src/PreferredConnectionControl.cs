/*
 * Shows one main connection as a docked panel with a drop shadow. It has a type image, a name or
 * state text, the signal strength, a connect button, an information row (volume, time, VPN and
 * state) and a link that raises the show-networks, unlock-SIM or unlock-device events. Callers
 * push data through UpdateView, ShowErrorMessage and UpdateAbcStatus. These set child visibility
 * and positions, then Invalidate so OnPaint draws the text parts itself; the first two and
 * UpdateAbcStatus differ in that only UpdateView and UpdateAbcStatus marshal to the UI thread with
 * Invoke. While a connection is set, its StateChanged event is hooked through a private custom
 * event guarded by isStateEventSet, so each UpdateView unhooks the old connection before hooking
 * the new one. The pen and two fonts are created in the constructor and released in Dispose.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Data;
using Galrotro.View.Shared;

namespace Galrotro.View.PreferredConnection
{
    internal sealed class PreferredConnectionControl : DropShadowControl
    {
        private const int DefaultUpperHeight = 97;
        private const int ConnectionTypeX = 11, ConnectionTypeY = 7;
        /// <summary>
        /// The information row sits at y 110, below the separator line OnPaint draws at y 98.
        /// </summary>
        private const int ConnectionInformationY = 110, ConnectionInformationHeight = 18;
        /// <summary>
        /// All four information controls share one Y. Their X values 31, 142, 253 and 365 step by
        /// about 111 pixels.
        /// </summary>
        private const int VolumeInformationX = 31, VolumeInformationY = ConnectionInformationY;
        private const int TimeInformationX = 142, TimeInformationY = ConnectionInformationY;
        private const int VpnInformationX = 253, VpnInformationY = ConnectionInformationY;
        private const int StateInformationX = 365, StateInformationY = ConnectionInformationY;
        /// <summary>
        /// Y 64 is the shared bottom edge of the signal image and the connect button. The image top
        /// is 64 - 35 = 29, and the button top is 64 minus its own height.
        /// </summary>
        private const int SignalStrengthCenterX = 289, SignalStrengthBaseLineY = 64;
        private const int ConnectButtonX = 365;
        /// <summary>
        /// The name area spans 90..285 horizontally and 29..69 vertically. The available-networks
        /// link at y 68 therefore sits right at its bottom.
        /// </summary>
        private const int ConnectionNameX = 90, ConnectionNameY = 29;
        private const int ConnectionNameWidth = 195, ConnectionNameHeight = 40;
        private const int AvailableNetworksX = 90, AvailableNetworksY = 68;
        private static readonly UserInterfaceLog Logger = UserInterfaceLog.GetLogger();
        private static Size SignalStrengthSize = new Size(54, 35);

        // Controls
        private ImageAnimation imgConnectionType;
        private ConnectButton btnConnect;
        private VolumeInformation volumeInformation;
        private TimeInformation timeInformation;
        private VpnInformation vpnInformation;
        private ConnectionStateInformation connectionStateInformation;
        private SpecialConnectionStateLink linkSpecialState;
        private AntiAliasedLabel labelAbcState;
        private LabelledImage signalStrength;

        /// <summary>
        /// Only PaintErrorDescription reads these two texts, and it draws them only while
        /// MainConnection is null.
        /// </summary>
        private string stateDescription;
        private string stateMessage;
        /// <summary>
        /// Records whether OnStateChanged is currently attached to the present MainConnection's
        /// StateChanged, so add and remove each act at most once.
        /// </summary>
        private bool isStateEventSet;
        private Pen penLine;
        /// <summary>
        /// Both fonts are owned by this control and disposed in Dispose. UpdateView swaps them onto
        /// linkSpecialState depending on where the link is placed.
        /// </summary>
        private Font mediumUnderlinedFont;
        private Font mediumBoldUnderlinedFont;

        public IMainConnection MainConnection { get; private set; }

        /// <summary>
        /// Raised from OnSpecialLinkClicked. ShowAvailableNetworks carries the connection's service
        /// mode, and the unlock events carry the connection itself.
        /// </summary>
        public event EventHandler<GenericEventArgs<ServiceType>> ShowAvailableNetworks;
        public event EventHandler<GenericEventArgs<IMainConnection>> UnlockSim;
        public event EventHandler<GenericEventArgs<IMainConnection>> UnlockDevice;

        public PreferredConnectionControl()
        {
            InitializeGdiObjects();
            Initialize();
        }

        /// <summary>
        /// Creates the separator pen and the two underlined link fonts that Dispose later releases.
        /// </summary>
        private void InitializeGdiObjects()
        {
            penLine = new Pen(Color.FromArgb(204, 204, 204)); 
            mediumUnderlinedFont = Appearance.Fonts.WithStyle(Appearance.Fonts.Medium, FontStyle.Underline);
            mediumBoldUnderlinedFont = Appearance.Fonts.WithStyle(Appearance.Fonts.Medium, FontStyle.Bold | FontStyle.Underline);
        }

        private void Initialize()
        {
            // The other children receive this in their constructors. Only btnConnect and
            // labelAbcState are added to Controls explicitly at the end of this method.
            imgConnectionType = new ImageAnimation(this)
            {
                AutoStart = true,
                Image = Resources.Images.no_device_70x83,
                Location = new Point(ConnectionTypeX, ConnectionTypeY)
            };

            volumeInformation = new VolumeInformation(this)
            {
                Location = new Point(VolumeInformationX, VolumeInformationY),
                AutoSize = true,
                Visible = false
            };

            timeInformation = new TimeInformation(this)
            {
                Font = Appearance.Fonts.Medium,
                ForeColor = Appearance.ForeColor,
                TextAlign = ContentAlignment.MiddleLeft,
                Location = new Point(TimeInformationX, TimeInformationY),
                AutoSize = true,
                Visible = false
            };

            vpnInformation = new VpnInformation(this)
            {
                Font = Appearance.Fonts.Medium,
                ForeColor = Appearance.ForeColor,
                TextAlign = ContentAlignment.MiddleLeft,
                Location = new Point(VpnInformationX, VpnInformationY),
                AutoSize = true,
                Visible = false
            };

            connectionStateInformation = new ConnectionStateInformation(this)
            {
                Font = Appearance.Fonts.Medium,
                ForeColor = Appearance.ForeColor,
                TextAlign = ContentAlignment.MiddleLeft,
                Location = new Point(StateInformationX, StateInformationY),
                AutoSize = true,
                Visible = false
            };

            btnConnect = new ConnectButton(Resources.Images.Connect_button_active_147x31, Resources.Images.Connect_button_inactive_147x31)
            {
                AutoSize = true,
                Font = Appearance.Fonts.MediumBold,
                ForeColor = Color.White,
                Visible = false,
                TextOffsetY = 0,
                HoverImage = Resources.Images.Connect_button_mouse_over_147x31,
                PressedImage = Resources.Images.Connect_button_mouse_down_147x31
            };
            // Set after the initializer so the button's height is known; its bottom then lands on
            // the baseline at y 64.
            btnConnect.Location = new Point(ConnectButtonX, SignalStrengthBaseLineY - btnConnect.Height);
            btnConnect.LeftMouseButtonClick += ChangeConnectionState;

            linkSpecialState = new SpecialConnectionStateLink(this)  // Show available networks or unlock sim
            {
                TextAlign = ContentAlignment.BottomLeft,
                Font = Appearance.Fonts.WithStyle(Appearance.Fonts.Medium, FontStyle.Underline),
                ForeColor = Appearance.ForeColor,
                Location = new Point(AvailableNetworksX, AvailableNetworksY),
                AutoSize = true
            };
            linkSpecialState.SetStrategy(new StandardViewWlanUpdateStrategy());
            linkSpecialState.SetStrategy(new StandardViewDialUpUpdateStrategy());
            // Clicks are routed by the link's current SpecialState, so the event raised depends on
            // the last UpdateView.
            linkSpecialState.Click += delegate { OnSpecialLinkClicked(); };

            labelAbcState = new AntiAliasedLabel()
            {
                Font = Appearance.Fonts.Small,
                ForeColor = Appearance.ForeColor,
                AutoSize = true,
                TextAlign = ContentAlignment.MiddleRight,
                Visible = false
            };

            // The signal image is 54x35 and its top is at 64 - 35 = 29, the same top as the name
            // area.
            signalStrength = new LabelledImage(this)
            {
                Size = SignalStrengthSize,
                Location = new Point(SignalStrengthCenterX, SignalStrengthBaseLineY - SignalStrengthSize.Height)
            };

            Dock = DockStyle.Fill;
            FillColor = Appearance.BackColor;
            ShadowSize = 4;
            ShadowMargin = 0;
            BackColor = Appearance.ControlBackColor;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(btnConnect);
            Controls.Add(labelAbcState);
        }

        /// <summary>
        /// Releases only the objects built in InitializeGdiObjects. Child controls are left to the
        /// base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                penLine.Dispose();
                mediumUnderlinedFont.Dispose();
                mediumBoldUnderlinedFont.Dispose();
            }

            base.Dispose(disposing);
        }

        public void ShowErrorMessage()
        {
            // Passing empty strings makes the overload below fall back to the resource defaults.
            ShowErrorMessage(string.Empty, string.Empty);
        }

        public void ShowErrorMessage(string state, string message)
        {
            // The state alone selects the branch: when it is null or empty, any message passed in
            // is ignored and both texts come from resources.
            if (string.IsNullOrEmpty(state))
            {
                stateDescription = Resources.Strings.NoConnectionManaged;
                stateMessage = Resources.Strings.SelectConnectionToBeManaged;
            }
            else
            {
                stateDescription = state;
                stateMessage = message;
            }

            // MainConnection is left unchanged and the thread is not marshalled here. The texts
            // set above appear only while MainConnection is null, because PaintErrorDescription
            // returns otherwise.
            imgConnectionType.Image = Resources.Images.no_device_70x83;
            btnConnect.Visible = false;
            volumeInformation.Visible = true;
            timeInformation.Visible = true;
            linkSpecialState.Visible = false;
            connectionStateInformation.Visible = false;
            signalStrength.Image = null;
            vpnInformation.Visible = false;
            labelAbcState.Visible = false;
            Invalidate();
        }

        public void UpdateView(IMainConnection connection)
        {
            // When called from another thread, the call is re-run on the UI thread through Invoke.
            // The return keeps the calling thread from touching controls.
            if (InvokeRequired)
            {
                Action<IMainConnection> action = UpdateView;
                Invoke(action, connection);
                return;
            }

            // Must run before MainConnection is replaced, because the remove accessor unhooks from
            // whatever MainConnection holds at that moment. Swapping the order would unhook the
            // new connection and leave the old one still raising repaints.
            ServiceStateChanged -= OnStateChanged;
            MainConnection = connection;

            // A null connection clears the texts and hides the connection's controls. OnPaint
            // then finds an empty stateDescription and draws just the separator line.
            if (MainConnection == null)
            {
                stateDescription = string.Empty;
                stateMessage = string.Empty;
                btnConnect.Visible = false;
                linkSpecialState.Visible = false;
                connectionStateInformation.Visible = false;
                labelAbcState.Visible = false;
                signalStrength.Image = null;
                signalStrength.TooltipText = null;
                Invalidate();
                return;
            }

            // A non-empty StateDescription switches the panel to its placeholder look.
            // PaintConnectionName then draws the name together with that description instead of
            // the normal layout.
            if (!string.IsNullOrEmpty(MainConnection.StateDescription))
            {
                imgConnectionType.Image = Resources.Images.no_device_70x83;
                imgConnectionType.TooltipText = null;
                btnConnect.Visible = false;
                volumeInformation.Visible = true;
                timeInformation.Visible = true;
                linkSpecialState.Visible = false;
                connectionStateInformation.Visible = false;
                signalStrength.Image = null;
                signalStrength.TooltipText = null;
                vpnInformation.Visible = false;
                labelAbcState.Visible = false;
            }
            else
            {
                // The type and signal images are chosen by the factory from the connection, and
                // the bearer and signal descriptions become their tooltips.
                IStandardViewImages imagesHolder = new StandardViewImagesFactory().CreateImages(MainConnection);
                imgConnectionType.TooltipText = MainConnection.BearerTypeDescriptionEx;
                imgConnectionType.Image = imagesHolder.ConnectionType;
                signalStrength.Image = imagesHolder.SignalStrength;
                signalStrength.TooltipText = MainConnection.SignalStrengthDescription;
                connectionStateInformation.Visible = true;
                labelAbcState.Visible = true;

                // The check after this switch reads the link's Visible and SpecialState only after
                // this call has refreshed the link from the connection.
                linkSpecialState.UpdateFromConnection(MainConnection);

                // There is no default case, so any other service mode keeps whatever button
                // visibility was set before.
                switch (MainConnection.ServiceMode)
                {
                    case ServiceType.Hotspot:
                        {
                            btnConnect.Visible = false;
                            break;
                        }

                    case ServiceType.VPN:
                        {
                            btnConnect.Visible = true;
                            break;
                        }

                    case ServiceType.WIFI:
                    case ServiceType.WEBSESSION:
                    case ServiceType.DIALUP:
                        btnConnect.Visible = true;
                        break;
                }
            }

            // A visible link showing anything other than available networks takes over the name
            // area (90,29, 195x40, bold). The default case of PaintConnectionName skips the name
            // then, so the two never overlap. Otherwise the link sits autosized at y 68 under the
            // name.
            if (linkSpecialState.Visible && linkSpecialState.SpecialState != SpecialState.ShowAvailableNetworks)
            {
                linkSpecialState.Location = new Point(ConnectionNameX, ConnectionNameY);
                linkSpecialState.Font = mediumBoldUnderlinedFont;
                linkSpecialState.AutoSize = false;
                linkSpecialState.Size = new Size(ConnectionNameWidth, ConnectionNameHeight);
            }
            else
            {
                linkSpecialState.AutoSize = true;
                linkSpecialState.Location = new Point(ConnectionNameX, AvailableNetworksY);
                linkSpecialState.Font = mediumUnderlinedFont;
            }

            // Hooked only after MainConnection is set and not null. A repeated add for the same
            // connection is ignored by the flag.
            ServiceStateChanged += OnStateChanged;
            // The children refresh before PositionControls runs, so it measures the button and the
            // state image as they are now.
            btnConnect.Update(MainConnection);
            volumeInformation.Update(MainConnection);
            timeInformation.Update(MainConnection);
            vpnInformation.Update(MainConnection);
            connectionStateInformation.Update(MainConnection);
            Invalidate();
            PositionControls();
        }

        public void UpdateAbcStatus(string abcStatusDescription)
        {
            if (InvokeRequired)
            {
                Action<string> action = UpdateAbcStatus;
                Invoke(action, abcStatusDescription);
                return;
            }

            // Null hides the label. An empty string keeps it visible with no text.
            labelAbcState.Visible = (abcStatusDescription != null);
            labelAbcState.Text = abcStatusDescription;
            PositionControls();
            Invalidate();
        }

        private void PositionControls()
        {
            // Right-aligns the label with the button's right edge, 5 pixels from the top. For
            // example, a button right edge of 512 and a label width of 80 give x = 432.
            int abcStateX = btnConnect.Right - labelAbcState.Width;
            labelAbcState.Location = new Point(abcStateX, 5);

            if (connectionStateInformation.Image != null)
            {
                // Right-aligns the state image plus its text offset to the button's left edge.
                // Without an image, the control keeps its last X, which starts at 365.
                int stateX = btnConnect.Left - connectionStateInformation.Image.Width - connectionStateInformation.TextOffset.Width;
                connectionStateInformation.Location = new Point(stateX, StateInformationY);
            }
        }

        private void OnSpecialLinkClicked()
        {
            // Any SpecialState outside these three cases does nothing on click.
            switch (linkSpecialState.SpecialState)
            {
                case SpecialState.UnlockSim:
                    OnUnlockSim();
                    break;

                case SpecialState.ShowAvailableNetworks:
                    OnShowAvailableNetworks();
                    break;

                case SpecialState.UnlockDevice:
                    OnUnlockDevice();
                    break;
            }
        }

        private void OnShowAvailableNetworks()
        {
            // Copying the handler to a local keeps it from turning null between the check and the
            // call. Nothing is logged when no one subscribes.
            EventHandler<GenericEventArgs<ServiceType>> onShowAvailableNetworks = ShowAvailableNetworks;
            if (onShowAvailableNetworks != null)
            {
                Logger.Log(TraceLevel.Info, "Standard View: Show available networks link clicked ({0})", MainConnection);
                onShowAvailableNetworks(this, new GenericEventArgs<ServiceType>(MainConnection.ServiceMode));
            }
        }

        private void OnUnlockSim()
        {
            EventHandler<GenericEventArgs<IMainConnection>> onUnlockSim = UnlockSim;
            if (onUnlockSim != null)
            {
                Logger.Log(TraceLevel.Info, "Standard View: Unlock SIM link clicked ({0})", MainConnection);
                onUnlockSim(this, new GenericEventArgs<IMainConnection>(MainConnection));
            }
        }

        private void OnUnlockDevice()
        {
            EventHandler<GenericEventArgs<IMainConnection>> onUnlockDevice = UnlockDevice;
            if (onUnlockDevice != null)
            {
                Logger.Log(TraceLevel.Info, "Standard View: Unlock device link clicked ({0})", MainConnection);
                onUnlockDevice(this, new GenericEventArgs<IMainConnection>(MainConnection));
            }
        }

        /// <summary>
        /// The accessors ignore which handler is passed in terms of choosing a target; they always
        /// act on the current MainConnection, and the flag allows one add per remove. With no
        /// connection, only the flag is reset and no event is touched.
        /// </summary>
        private event EventHandler<ConnectionEventArgs> ServiceStateChanged
        {
            add
            {
                if (MainConnection == null)
                {
                    isStateEventSet = false;
                }

                else if (!isStateEventSet)
                {
                    isStateEventSet = true;
                    MainConnection.StateChanged += value;
                }
            }
            remove
            {
                if (MainConnection == null)
                {
                    isStateEventSet = false;
                }

                else if (isStateEventSet)
                {
                    isStateEventSet = false;
                    MainConnection.StateChanged -= value;
                }
            }
        }

        /// <summary>
        /// A state change only repaints the drawn text. The child controls are refreshed only by
        /// the next UpdateView.
        /// </summary>
        private void OnStateChanged(object sender, ConnectionEventArgs e)
        {
            Invalidate();
        }

        private void ChangeConnectionState(object sender, EventArgs e)
        {
            if (MainConnection != null)
            {
                // The logged word reflects IsConnected before the toggle; DoChangeServiceState
                // itself decides what happens.
                string action = MainConnection.IsConnected ? "Disconnect" : "Connect";
                Logger.Log(TraceLevel.Info, "Standard View: {0} button clicked ({1})", action, MainConnection);
                MainConnection.DoChangeServiceState();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The base class paints the fill and shadow first. The texts go on top, and the
            // separator line is drawn last, 5 pixels in from each side of InnerSize.
            base.OnPaint(e);

            Graphics g = e.Graphics;
            if (MainConnection != null)
            {
                PaintConnectionName(g);
                PaintSignalStrength(g);
            }
            else
            {
                PaintErrorDescription(g);
            }

            g.DrawLine(penLine, new Point(5, 98), new Point(InnerSize.Width - 5, 98));
        }

        private void PaintErrorDescription(Graphics g)
        {
            if (MainConnection != null)
            {
                return;
            }

            // After UpdateView(null) the description is empty, so only the separator line remains.
            if (string.IsNullOrEmpty(stateDescription))
            {
                return;
            }

            StringLayout layout = new StringLayout(g);
            Font boldMediumFont = Appearance.Fonts.MediumBold;
            // The area runs from x 90 to the control's right edge, 40 pixels high. The two texts
            // get equal 0.5 shares and are aligned to the bottom.
            Rectangle nameRect = new Rectangle(ConnectionNameX, ConnectionNameY, Width - ConnectionNameX, ConnectionNameHeight);
            var textSamples = new[] 
            { 
                new TextSample(stateDescription, boldMediumFont, Appearance.ForeColor, EllipsisModificationOptions.OnlySeparateWords, 0.5f), 
                new TextSample(stateMessage, Appearance.Fonts.Medium, Appearance.ForeColor, EllipsisModificationOptions.OnlySeparateWords, 0.5f)
            };
            layout.AllowWordBreak = true;
            layout.DrawTextSamples(textSamples, nameRect, StringAlignment.Far);
        }

        private void PaintConnectionName(Graphics g)
        {
            if (MainConnection == null)
            {
                return;
            }

            StringLayout layout = new StringLayout(g);
            Font boldMediumFont = Appearance.Fonts.MediumBold;
            // Hotspot connections show their service type name instead of the connection name.
            string connectionName = MainConnection.ServiceMode == ServiceType.Hotspot ? MainConnection.ServiceTypeName : MainConnection.ConnectionName;
            // The state-description path draws name and state together and returns before the
            // per-mode layouts.
            if (!string.IsNullOrEmpty(MainConnection.StateDescription))
            {
                DrawStateDescription(connectionName, boldMediumFont, Appearance.ForeColor, layout);
                return;
            }

            Rectangle nameRect = new Rectangle(ConnectionNameX, ConnectionNameY, ConnectionNameWidth, ConnectionNameHeight);

            switch (MainConnection.ServiceMode)
            {
                case ServiceType.VPN:
                    layout.DrawString(connectionName, boldMediumFont, Appearance.ForeColor, nameRect, ContentAlignment.BottomLeft, EllipsisModificationOptions.OnlyInSingleWords);
                    break;

                case ServiceType.WEBSESSION:
                    {
                        // When the link is shown, the name is blanked so that only the heading is
                        // drawn beside the link.
                        if (linkSpecialState.Visible)
                        {
                            connectionName = string.Empty;
                        }

                        // The rectangle grows upward by 20 pixels: y goes from 29 to 9 and height
                        // from 40 to 60, so the bottom stays at 69. The heading takes one third
                        // and the name two thirds.
                        nameRect.Height += 20;
                        nameRect.Y -= 20;

                        var textSamples = new[] 
                        { 
                            new TextSample(Resources.StringsResolverProxy.GetString(Resources.Strings.WebSessions), boldMediumFont, Appearance.ForeColor, EllipsisModificationOptions.OnlySeparateWords, (float)1/3), 
                            new TextSample(connectionName, boldMediumFont, Appearance.ForeColor, EllipsisModificationOptions.OnlyInSingleWords, (float)2/3),
                        };
                        layout.AllowWordBreak = true;
                        layout.DrawTextSamples(textSamples, nameRect, StringAlignment.Far);
                        break;
                    }

                default:
                    {
                        // The name is drawn only when the link is hidden or sits below the name.
                        // This mirrors the placement chosen in UpdateView.
                        if (!linkSpecialState.Visible || linkSpecialState.SpecialState == SpecialState.ShowAvailableNetworks)
                        {
                            layout.DrawString(connectionName, boldMediumFont, Appearance.ForeColor, nameRect, ContentAlignment.BottomLeft, EllipsisModificationOptions.OnlyInSingleWords);
                        }

                        break;
                    }
            }
        }

        private void DrawStateDescription(string connectionName, Font font, Color color, StringLayout layout)
        {
            var textSamples = new[] 
            { 
                new TextSample(connectionName, font, color, EllipsisModificationOptions.OnlySeparateWords, 0.5f), 
                new TextSample(MainConnection.StateDescription, Appearance.Fonts.Medium, color, EllipsisModificationOptions.OnlySeparateWords, 0.5f)
            };

            // A separate Graphics object is used only for measuring and is disposed right away.
            // The fixed sample string just yields one line height of the Medium font.
            Graphics g = CreateGraphics();
            float nameFontH = g.MeasureString(connectionName, font).Height;
            float stateDescriptionFontH = g.MeasureString("alles Mist genau!!!", Appearance.Fonts.Medium).Height;
            g.Dispose();

            // The cast truncates, and the result is raised to at least 40. For example, 20 + 17 =
            // 37 becomes 40, while 22.6 + 21 = 43.6 becomes 43.
            int height = (int)(nameFontH + stateDescriptionFontH);
            int actualNameHeight = height > ConnectionNameHeight ? height : ConnectionNameHeight;
            // Like PaintErrorDescription, the text runs to the control's right edge rather than
            // the 195 pixel name width, so a long state description can pass under the signal
            // image.
            Rectangle nameRect = new Rectangle(ConnectionNameX, ConnectionNameY, Width - ConnectionNameX, actualNameHeight);

            layout.AllowWordBreak = true;
            layout.DrawTextSamples(textSamples, nameRect, StringAlignment.Far);
        }

        private void PaintSignalStrength(Graphics g)
        {
            if (MainConnection == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(MainConnection.StateDescription))
            {
                return;
            }

            // Text is drawn only for roaming. It appears centred under the signal image at x =
            // Left + 27 and at the image's bottom, y 64.
            if (MainConnection.ExtendedInformation != ExtendedInformation.Roaming)
            {
                return;
            }

            StringLayout layout = new StringLayout(g);

            layout.DrawCenteredHorizontally(Resources.Strings.RoamingToolTip, Appearance.Fonts.Medium, Appearance.ForeColor, new Point(signalStrength.Left + signalStrength.Width / 2, signalStrength.Bottom));
        }
    }
}
