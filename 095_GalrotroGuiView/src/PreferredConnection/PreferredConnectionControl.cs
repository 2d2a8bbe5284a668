/*
 * Shows the main managed connection as a card that switches between an error or empty state and a
 * populated layout. UpdateView is the single entry point that swaps the connection, rewires its
 * state-change subscription and then toggles and repositions the child widgets for router, LAN,
 * WLAN and dial-up style modes. OnPaint draws what the widgets don't: the connection name or state
 * text in one of several layouts chosen by service mode, router flag and GUI scale factor, plus a
 * separator line. Clicks on the special-state link and the connect button are forwarded as events
 * or as a service state change on the current connection. UpdateView and UpdateAbcStatus marshal
 * themselves onto the UI thread, so the paint and layout code always runs there.
 */
namespace Galrotro.Gui.View.PreferredConnection
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;
    using Galrotro.Data;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.View.Shared;
    using Appearance = Galrotro.View.Shared.Appearance;
    using Resources=Galrotro.Resources;

    /// <summary>
    /// Fixed-layout card whose child positions are pixel constants. The scale factor from the
    /// display resolution provider is read only for text measurement decisions, not for moving the
    /// constant anchors.
    /// </summary>
    internal sealed class PreferredConnectionControl : DropShadowControl
    {
        /// <summary>
        /// Box for the signal strength image. Its bottom edge is kept on SignalStrengthBaseLineY,
        /// so the top is 64 - 35 = 29.
        /// </summary>
        private static Size SignalStrengthSize = new Size(54, 35);

        private const byte DefaultUpperHeight = 97;

        private const byte ConnectionTypeX = 11;
        private const byte ConnectionTypeY = 7;

        private const byte ConnectionInformationY = 110;
        private const byte ConnectionInformationHeight = 18;

        private const byte VolumeInformationX = 31;
        private const byte VolumeInformationY = 110;

        private const byte TimeInformationX = 142;
        private const byte TimeInformationY = 110;

        private const byte VpnInformationX = 253;
        private const byte VpnInformationY = 110;

        /// <summary>
        /// Declared as long so ConnectButtonX can reuse it, which is why both positions are cast to
        /// int when building a Point.
        /// </summary>
        private const long StateInformationX = 365;
        private const byte StateInformationY = 110;

        /// <summary>
        /// Left edge of the signal image in the normal layout. Routers move it right by one image
        /// width, to 289 + 54 = 343.
        /// </summary>
        private const int SignalStrengthCenterX = 289;
        private const byte SignalStrengthBaseLineY = 64;

        private const long ConnectButtonX = StateInformationX;

        /// <summary>
        /// Anchor of the name area shared by the painted connection name, the error text and the
        /// special-state link when it replaces the name. Y is the top and the text is
        /// bottom-aligned inside a 200 x 40 box.
        /// </summary>
        private const byte ConnectionNameX = 90;
        private const byte ConnectionNameY = 29;
        private const int ConnectionNameWidth = 200;
        private const byte ConnectionNameHeight = 40;

        private const byte AvailableNetworksX = ConnectionNameX;
        private const byte AvailableNetworksY = 68;
        
        private static readonly UserInterfaceLog Logger = UserInterfaceLog.GetLogger();

        /// <summary>
        /// Supplies GuiScaleFactor, which decides between the normal and the compact SmallBold name
        /// layouts and widens the VPN spacing in PositionControls.
        /// </summary>
        private IDisplayResolution displayResolutionProvider;
        private readonly IManagedToolTipLogicModel managedToolTip;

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
        /// Heading and detail text painted by PaintErrorDescription. They are cleared by
        /// UpdateView(null) and filled only by ShowErrorMessage.
        /// </summary>
        private string stateDescription;
        private string stateMessage;

        /// <summary>
        /// Tracks whether OnStateChanged is currently attached to MainConnection.StateChanged, so
        /// the custom ServiceStateChanged accessors never add it twice or remove it when absent.
        /// </summary>
        private bool isStateEventSet;

        /// <summary>
        /// Pen and the two underlined fonts are owned by this control and released in Dispose. The
        /// fonts are swapped onto linkSpecialState depending on where the link is shown.
        /// </summary>
        private Pen penLine;
        private Font mediumUnderlinedFont;
        private Font mediumBoldUnderlinedFont;

        /// <summary>
        /// Creates the drawing objects and then builds the child widgets. No connection is attached
        /// until UpdateView is called, so MainConnection starts as null.
        /// </summary>
        internal PreferredConnectionControl(IDisplayResolution displayResolutionProvider, IManagedToolTipLogicModel managedToolTip)
        {
            this.managedToolTip = managedToolTip;
            this.displayResolutionProvider = displayResolutionProvider;

            InitializeGdiObjects();
            Initialize();
        }

        internal event Action<ServiceType> ShowAvailableNetworks;

        internal event Action<IMainConnection> UnlockSim;

        internal event Action<IMainConnection> UnlockDevice;

        internal event Action CallNotifier;

        /// <summary>
        /// Set only by UpdateView. Null selects the error or empty painting path in OnPaint and
        /// makes the click handlers do nothing or skip.
        /// </summary>
        internal IMainConnection MainConnection { get; private set; }

        private void InitializeGdiObjects()
        {
            this.penLine = new Pen(Color.FromArgb(0xCC, 0xCC, 0xCC));
            
            mediumUnderlinedFont = Appearance.Fonts.WithStyle(Appearance.Fonts.Medium, FontStyle.Underline);
            mediumBoldUnderlinedFont = Appearance.Fonts.WithStyle(Appearance.Fonts.Medium, FontStyle.Bold | FontStyle.Underline);
        }

        private void Initialize()
        {
                // Starts with the no-device image, which UpdateView replaces with the
                // bearer-specific image once a usable connection is shown.
                imgConnectionType = new ImageAnimation(this, managedToolTip)
                {
                    AutoStart = true,
                    Image = Resources.Images.no_device_70x83,
                    Location = new Point(ConnectionTypeX, ConnectionTypeY),
                };                

            // The info widgets start hidden. ShowErrorMessage and the state-description branch of
            // UpdateView make volume and time visible, while the VPN widget is only hidden by this
            // class.
            volumeInformation = new VolumeInformation(this, managedToolTip)
            {
                Location = new Point(VolumeInformationX, VolumeInformationY),
                AutoSize = true,
                Visible = false
            };

            timeInformation = new TimeInformation(this, managedToolTip)
            {
                Font = Appearance.Fonts.Medium,
                ForeColor = Appearance.ForeColor,
                TextAlign = ContentAlignment.MiddleLeft,
                Location = new Point(TimeInformationX, TimeInformationY),
                AutoSize = true,
                Visible = false
            };
            
            vpnInformation = new VpnInformation(this, managedToolTip)
            {
                Font = Appearance.Fonts.Medium,
                ForeColor = Appearance.ForeColor,
                TextAlign = ContentAlignment.MiddleLeft,
                Location = new Point(VpnInformationX, VpnInformationY),
                AutoSize = true,
                Visible = false
            };

            connectionStateInformation = new ConnectionStateInformation(this, managedToolTip)
            {
                Font = Appearance.Fonts.Medium,
                ForeColor = Appearance.ForeColor,
                TextAlign = ContentAlignment.MiddleLeft,
                Location = new Point((int)StateInformationX, StateInformationY),
                AutoSize = true,
                Visible = false
            };            

            // Active and inactive images are given up front. Hover and pressed images come through
            // properties, and the button starts hidden until a WLAN or a non-router dial-up mode
            // shows it.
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

            // Places the button's bottom edge on the signal strength baseline, for example a
            // height of 31 puts its top at 64 - 31 = 33. This must come after construction because
            // AutoSize decides the height.
            btnConnect.Location = new Point((int)ConnectButtonX, SignalStrengthBaseLineY - btnConnect.Height);
            // The button only asks the current connection to toggle its service state. Visibility
            // and label are refreshed by UpdateView through btnConnect.Update.
            btnConnect.LeftMouseButtonClick += ChangeConnectionState;
            
            // Starts in the available-networks position below the name. UpdateView moves it into
            // the name area with a bold font when it shows any other special state.
            linkSpecialState = new SpecialConnectionStateLink(this, managedToolTip)
            {
                TextAlign = ContentAlignment.BottomLeft,
                Font = Appearance.Fonts.WithStyle(Appearance.Fonts.Medium, FontStyle.Underline),
                ForeColor = Appearance.ForeColor,
                Location = new Point(ConnectionNameX, AvailableNetworksY),
                AutoSize = true,
            };

            linkSpecialState.SetStrategy(new StandardViewWlanUpdateStrategy());
            linkSpecialState.SetStrategy(new StandardViewDialUpUpdateStrategy());

            // Routes the link click through OnSpecialLinkClicked, which picks the outgoing event
            // from the link's current SpecialState.
            linkSpecialState.Click += (sender, e) => this.OnSpecialLinkClicked();

            labelAbcState = new AntiAliasedLabel
                {
                    Font = Appearance.Fonts.Small,
                    ForeColor = Appearance.ForeColor,
                    AutoSize = true,
                    TextAlign = ContentAlignment.MiddleRight,
                    Visible = false
                };

            // Same box and baseline as documented on SignalStrengthSize, at the normal non-router
            // X position.
            signalStrength = new LabelledImage(this, managedToolTip) { Size = SignalStrengthSize, Location = new Point(SignalStrengthCenterX, SignalStrengthBaseLineY - SignalStrengthSize.Height) };

            #region Set the properties

            Dock = DockStyle.Fill;
            FillColor = Appearance.BackColor;
            ShadowSize = 4;
            ShadowMargin = 0;

            BackColor = Appearance.ControlBackColor;

            // Font-based auto scaling is measured against a 6 x 13 base font, so children grow
            // with the system font setting.
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;

            //Add the controls
            Controls.Add(btnConnect);
            Controls.Add(labelAbcState);

            #endregion
        }

        /// <summary>
        /// Releases only the pen and fonts made in InitializeGdiObjects before the base class
        /// disposes the child controls.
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

        /// <summary>
        /// Empty arguments make the overload fall back to the "no connection managed" resource
        /// texts.
        /// </summary>
        internal void ShowErrorMessage()
        {
            ShowErrorMessage(string.Empty, string.Empty);
        }

        /// <summary>
        /// The painted text appears only while MainConnection is null, because
        /// PaintErrorDescription returns early otherwise. This is normally called after
        /// UpdateView(null), which would otherwise leave the texts empty.
        /// </summary>
        private void ShowErrorMessage(string state, string message)
        {
            // Only the state is tested, so a non-empty state paired with a null message is stored
            // as given.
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

            imgConnectionType.Image = Resources.Images.no_device_70x83;

            btnConnect.Visible = false;

            volumeInformation.Visible = true;
            timeInformation.Visible = true;

            (linkSpecialState).Visible = false;
            connectionStateInformation.Visible = false;

            signalStrength.Image = null;
            vpnInformation.Visible = false;
            labelAbcState.Visible = false;

            this.Invalidate();
        }

        /// <summary>
        /// Replaces the shown connection and recomputes visibility, positions and fonts for every
        /// child in one pass, then repaints. Calls from other threads are re-issued synchronously
        /// on the UI thread through Invoke.
        /// </summary>
        internal void UpdateView(IMainConnection connection)
        {
            if (InvokeRequired)
            {
                var deleg = new Action<IMainConnection>(UpdateView);
                Invoke(deleg, new object[] {connection});

                return;
            }

            // Must run before MainConnection is reassigned, because the remove accessor unhooks
            // from whatever MainConnection currently refers to. Reordering would leave the old
            // connection still calling OnStateChanged.
            ServiceStateChanged -= OnStateChanged;

            MainConnection = connection;

            // With no connection, the error texts are cleared, so nothing is painted in the name
            // area until ShowErrorMessage supplies text. Volume, time and VPN widgets keep their
            // previous visibility.
            if (MainConnection == null)
            {
                stateDescription = string.Empty;
                stateMessage = string.Empty;

                btnConnect.Visible = false;
                linkSpecialState.Visible = false;
                connectionStateInformation.Visible = false;
                labelAbcState.Visible = false;
                SetSignalStrengthInvisible();

                this.Invalidate();

                return;
            }

            // Name area top for this pass. Routers lift it to 7 so the special link, if shown,
            // sits near the top of the card.
            int connectionNameY = ConnectionNameY;

            //If there is a connection being shown (if it is not just an empty box)
            if (!string.IsNullOrEmpty(MainConnection.StateDescription) && !MainConnection.IsRouter)
            {
                //Show the default image for the connection type
                imgConnectionType.Image = Resources.Images.no_device_70x83;
                imgConnectionType.TooltipText = null;

                btnConnect.Visible = false;

                volumeInformation.Visible = true;

                linkSpecialState.Visible = false;
                connectionStateInformation.Visible = false;
                timeInformation.Visible = true;

                SetSignalStrengthInvisible();

                vpnInformation.Visible = false;
                labelAbcState.Visible = false;
            }
            else
            {
                // Images are chosen per connection by the factory. The bearer image and its
                // tooltip are set in both the router and the non-router paths.
                IStandardViewImages images = new StandardViewImagesFactory().CreateImages(MainConnection);

                imgConnectionType.TooltipText = MainConnection.BearerTypeDescriptionEx;
                imgConnectionType.Image = images.ConnectionType;

                if (MainConnection.IsRouter)
                {
                    // A router whose service is NotAvailable shows neither signal nor state
                    // widget. Either way the ABC label is hidden and the signal image moves right.
                    State uiState = MainConnection.Service.State;

                    if (uiState == State.NotAvailable)
                    {
                        SetSignalStrengthInvisible();
                        this.connectionStateInformation.Visible = false;
                    }
                    else
                    {
                        SetSignalStrengthVisible(images);
                        this.connectionStateInformation.Visible = true;
                    }
                    this.labelAbcState.Visible = false;
                    this.signalStrength.Location = new Point(SignalStrengthCenterX + SignalStrengthSize.Width, SignalStrengthBaseLineY - SignalStrengthSize.Height);
                    connectionNameY = 7;
                }
                else
                {
                    // Undoes the router shift. An X greater than 289 can only come from the router
                    // position, so it is moved back to 289.
                    if (this.signalStrength.Location.X > SignalStrengthCenterX)
                    {
                        this.signalStrength.Location = new Point(SignalStrengthCenterX, SignalStrengthBaseLineY - SignalStrengthSize.Height);    
                    }
                    SetSignalStrengthVisible(images);
                    this.connectionStateInformation.Visible = true;
                    this.labelAbcState.Visible = true;
                }

                // Runs before the position block below because that block reads the link's Visible
                // and SpecialState values.
                linkSpecialState.UpdateFromConnection(MainConnection);

                // Service modes not listed here leave the button's visibility as it was from the
                // previous call.
                switch (MainConnection.ServiceMode)
                {
                    case ServiceType.Lan:
                        btnConnect.Visible = false;
                        break;

                    case ServiceType.Wlan:
                        btnConnect.Visible = true;
                        break;

                    case ServiceType.Phone:
                    case ServiceType.WebSession:
                    case ServiceType.UsbModem:
                        btnConnect.Visible = !MainConnection.IsRouter;
                        break;
                }
            }

            //controls order dependencies
            if (this.linkSpecialState.Visible && this.linkSpecialState.SpecialState != SpecialState.AvailableNetworks)
            {
                this.linkSpecialState.Location = new Point(ConnectionNameX, connectionNameY);
                this.linkSpecialState.Font = this.mediumBoldUnderlinedFont;
                this.linkSpecialState.AutoSize = false;
                this.linkSpecialState.Size = new Size(ConnectionNameWidth, ConnectionNameHeight);
            }
            else
            {
                this.linkSpecialState.AutoSize = true;
                this.linkSpecialState.Location = new Point(ConnectionNameX, AvailableNetworksY);
                this.linkSpecialState.Font = this.mediumUnderlinedFont;
            }

            //Subscribe to state changes
            ServiceStateChanged += OnStateChanged;

            //Update buttons
            this.btnConnect.Update(MainConnection);

            //Update info labels
            this.volumeInformation.Update(MainConnection);
            this.timeInformation.Update(MainConnection);
            this.vpnInformation.Update(MainConnection);
            
            //Update state label
            this.PositionControls();
            this.connectionStateInformation.Update(MainConnection);
            

            this.Invalidate();
        }

        /// <summary>
        /// Clears only image and tooltip. The LabelledImage stays visible, so its box keeps its
        /// position.
        /// </summary>
        private void SetSignalStrengthInvisible()
        {
            this.signalStrength.Image = null;
            this.signalStrength.TooltipText = null;
        }

        /// <summary>
        /// Reads MainConnection for the tooltip, so callers must have assigned it first.
        /// </summary>
        private void SetSignalStrengthVisible(IStandardViewImages images)
        {
            this.signalStrength.Image = images.SignalStrength;
            this.signalStrength.TooltipText = this.MainConnection.SignalStrengthDescription;
        }

        /// <summary>
        /// Marshals to the UI thread like UpdateView. A null description hides the label, while an
        /// empty string keeps it visible with no text.
        /// </summary>
        internal void UpdateAbcStatus(string abcStatusDescription)
        {
            if (InvokeRequired)
            {
                var deleg = new Action<string>(UpdateAbcStatus);
                Invoke(deleg, new object[] { abcStatusDescription });

                return;
            }

            this.labelAbcState.Visible = (abcStatusDescription != null);
            this.labelAbcState.Text = abcStatusDescription;

            this.PositionControls();
            this.Invalidate();
        }

        /// <summary>
        /// Right-aligns the ABC label with the connect button, 5 px from the top. The state widget
        /// is moved only when it has an image, either after a long VPN text or just left of the
        /// button. For example, a button left of 365 with a 16 px image and a 4 px text offset puts
        /// it at 345.
        /// </summary>
        private void PositionControls()
        {
            const int gap = 5;
            
            this.labelAbcState.Location = new Point(btnConnect.Right - this.labelAbcState.Width, gap);

            if (this.connectionStateInformation.Image != null)
            {
                int stateX;
                // Text longer than six characters is measured with a temporary Graphics, since
                // this runs outside a paint pass. The state widget is then placed after it with a
                // scaled 30 px gap. For example, a width of 70 at scale 1.25 gives 70 + 37.5,
                // truncated to 107, so X is 253 + 107 = 360.
                if (this.vpnInformation.Visible && this.vpnInformation.Text.Length > 6)
                {
                    Graphics g = this.CreateGraphics();
                    var width = g.MeasureString(this.vpnInformation.Text, this.vpnInformation.Font).Width;
                    g.Dispose();

                    var distance = (int)(width + 30f * this.displayResolutionProvider.GuiScaleFactor.Width);
                                        
                    stateX = this.vpnInformation.Left + distance;
                }
                else
                {
                    stateX = btnConnect.Left - this.connectionStateInformation.Image.Width - this.connectionStateInformation.TextOffset.Width;
                }

                this.connectionStateInformation.Location = new Point(stateX, StateInformationY);
            }
        }

        /// <summary>
        /// Custom accessors forward to MainConnection.StateChanged but keep at most one
        /// subscription through isStateEventSet. With no connection they only reset the flag,
        /// because there is nothing to attach to or detach from.
        /// </summary>
        private event Action<IMainConnection> ServiceStateChanged
        {
            add
            {
                if (MainConnection == null)
                {
                    this.isStateEventSet = false;

                    return;
                }

                // The flag is not tied to a specific handler, so a second different handler would
                // be silently ignored while one is attached.
                if (this.isStateEventSet)
                {
                    return;
                }

                this.isStateEventSet = true;
                MainConnection.StateChanged += value;
            }

            remove
            {
                if (MainConnection == null)
                {
                    this.isStateEventSet = false;

                    return;
                }

                if (!this.isStateEventSet)
                {
                    return;
                }

                this.isStateEventSet = false;
                MainConnection.StateChanged -= value;
            }

        }

        /// <summary>
        /// Maps the link's current special state to an outgoing event. ConnectionStatus raises
        /// UnlockSim, and states not listed do nothing.
        /// </summary>
        private void OnSpecialLinkClicked()
        {
            switch (this.linkSpecialState.SpecialState)
            {
                case SpecialState.ConnectionStatus:
                    this.OnUnlockSim();
                    break;
                case SpecialState.AvailableNetworks:
                    this.OnShowAvailableNetworks();
                    break;
                case SpecialState.DeviceStatus:
                    this.OnUnlockDevice();
                    break;
                case SpecialState.CallNotifier:
                    // The delegate is copied to a local before the null check so a concurrent
                    // unsubscribe cannot null it between the check and the call.
                    var handler = this.CallNotifier;
                    if (handler != null)
                    {
                        handler();
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends the current connection's service mode, so it expects MainConnection to be set.
        /// Nothing is logged when no one listens.
        /// </summary>
        private void OnShowAvailableNetworks()
        {
            var handler = ShowAvailableNetworks;
            if (handler != null)
            {
                Logger.Log(TraceLevel.Info, "Standard View: Show available networks link clicked ({0})", this.MainConnection);
                handler(this.MainConnection.ServiceMode);
            }
        }

        /// <summary>
        /// Logs only when a subscriber exists, then passes the current connection for SIM
        /// unlocking.
        /// </summary>
        private void OnUnlockSim()
        {
            var handler = UnlockSim;
            if (handler != null)
            {
                Logger.Log(TraceLevel.Info, "Standard View: Unlock SIM link clicked ({0})", this.MainConnection);                
                handler(this.MainConnection);
            }
        }

        /// <summary>
        /// Same pattern as OnUnlockSim, but raises UnlockDevice.
        /// </summary>
        private void OnUnlockDevice()
        {
            var handler = UnlockDevice;
            if (handler != null)
            {
                Logger.Log(TraceLevel.Info, "Standard View: Unlock device link clicked ({0})", this.MainConnection);                
                handler(this.MainConnection);
            }
        }

        /// <summary>
        /// A state change only repaints the card. Widget visibility and positions are refreshed
        /// only by the next UpdateView.
        /// </summary>
        private void OnStateChanged(IMainConnection connection)
        {
            this.Invalidate();
        }

        /// <summary>
        /// The logged word comes from IsConnected before the toggle, so it names the action
        /// requested rather than the resulting state.
        /// </summary>
        private void ChangeConnectionState(object sender, EventArgs e)
        {
            if (MainConnection != null)
            {
                string connect = MainConnection.IsConnected ? "Disconnect" : "Connect";

                Logger.Log(TraceLevel.Info, "Standard View: {0} button clicked ({1})", connect, this.MainConnection);
                
                MainConnection.DoChangeServiceState();
            }
        }

        /// <summary>
        /// The base paint draws the shadowed background first. The name or error text goes on top,
        /// and the separator is always drawn at Y 98, inset 5 px from each side of the inner area.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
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

            g.DrawLine(this.penLine, new Point(5, 98), new Point(InnerSize.Width - 5, 98));            
        }

        /// <summary>
        /// Draws heading and message in the name area, spanning to the control's right edge and
        /// bottom-aligned. Each sample gets half the height.
        /// </summary>
        private void PaintErrorDescription(Graphics g)
        {
            if (MainConnection != null)
            {
                return;
            }

            if (string.IsNullOrEmpty(this.stateDescription))
            {
                return;
            }

            var layout = new StringLayout(g);
            Font font = Appearance.Fonts.MediumBold;
            var layoutArea = new Rectangle(ConnectionNameX, ConnectionNameY, Width - ConnectionNameX, ConnectionNameHeight);

            var samples = new List<TextSample>()
                              {
                                  new TextSample(this.stateDescription, font, Appearance.ForeColor, EllipsisModificationOptions.EllipsisBetweenWords, 0.5f),
                                  new TextSample(this.stateMessage, Appearance.Fonts.Medium, Appearance.ForeColor, EllipsisModificationOptions.EllipsisBetweenWords, 0.5f)
                              };


            layout.AllowWordBreak = true;
            layout.DrawTextSamples(samples, layoutArea, StringAlignment.Far);
        }

        /// <summary>
        /// Picks one of several layouts. A non-router with a state description gets name plus
        /// state, WLAN gets a single line, and a web session or router gets two-part text. A
        /// visible special link in the name area suppresses the name. LAN connections show the
        /// service type name instead of the connection name.
        /// </summary>
        private void PaintConnectionName(Graphics g)
        {
            if (MainConnection == null)
            {
                return;
            }

            var layout = new StringLayout(g);
            Font font = Appearance.Fonts.MediumBold;

            string connectionName = MainConnection.ServiceMode == ServiceType.Lan ? MainConnection.ServiceTypeName : MainConnection.ConnectionName;
            if (!MainConnection.IsRouter && !string.IsNullOrEmpty(MainConnection.StateDescription))
            {
                DrawStateDescription(connectionName, font, Appearance.ForeColor, layout);
                return;
            }

            var layoutArea = new Rectangle(ConnectionNameX, ConnectionNameY, ConnectionNameWidth, ConnectionNameHeight);
            
            if (MainConnection.ServiceMode == ServiceType.Wlan)
            {
                DrawWlanConnectionName(layout, font, connectionName, layoutArea);
                return;
            }
            if (MainConnection.ServiceMode == ServiceType.WebSession || MainConnection.IsRouter)
            {
                this.Draw4WebSessionOrRouter(g, this.displayResolutionProvider.GuiScaleFactor.Height, layout, font, connectionName, layoutArea);
                return;
            }
            // The special link already occupies this box at ConnectionNameY for such states, so
            // painting the name would overlap it.
            if (linkSpecialState.Visible && linkSpecialState.SpecialState != SpecialState.AvailableNetworks)
            {
                return;
            }
            
                SizeF size = g.MeasureString(connectionName, font);

                var nameWidth = (int)size.Width;

                //if resolution >= *250
                if (this.displayResolutionProvider.GuiScaleFactor.Height != 1f && nameWidth > ConnectionNameWidth)
                {
                    font = Appearance.Fonts.SmallBold;
                    
                    //Calculate how many lines the layout will need
                    layoutArea = GetLayoutArea(connectionName, font, g);
                }
                //if resolution is small (*240)
                else if (nameWidth >= ConnectionNameWidth)
                {
                    layoutArea.Height = layoutArea.Height + 14;
                }

            layout.AllowWordBreak = true;
            layout.DrawString(connectionName, font, Appearance.ForeColor, layoutArea, ContentAlignment.BottomLeft, EllipsisModificationOptions.EllipsisAtEnd);
        }

        /// <summary>
        /// Single bottom-left string clipped with a trailing ellipsis inside the given 200 x 40
        /// box. There is no wrapping or font fallback for long names.
        /// </summary>
        private static void DrawWlanConnectionName(StringLayout layout, Font font, string connectionName, Rectangle layoutArea)
        {
            layout.DrawString(connectionName, font, Appearance.ForeColor, layoutArea, ContentAlignment.BottomLeft, EllipsisModificationOptions.EllipsisAtEnd);
        }

        /// <summary>
        /// Paints a caption over a name. For a router it instead paints the connection name in a
        /// box ending at the state row and shows the state description below. At scale 1 the shift
        /// is 40 * 1 * (1.8 - 0.8) / 2 = 20, and at 1.5 it is 60 * 0.6 / 2 = 18, so the box starts
        /// at 110 - 20 = 90 or 110 - 18 = 92.
        /// </summary>
        private void Draw4WebSessionOrRouter(Graphics g, float scaleFactorHeight, StringLayout layout, Font font, string connectionName, Rectangle layoutArea)
        {
            string upperText = Resources.StringsResolverProxy.GetString(Resources.Strings.WebSessions);

            // When the special link replaces the name, only the service type name is drawn as the
            // caption.
            if (this.linkSpecialState.Visible && !this.MainConnection.IsRouter)
            {
                connectionName = string.Empty;
                upperText = this.MainConnection.ServiceTypeName;
            }

            string lowerText = connectionName;

            Font lowerFont = Appearance.Fonts.MediumBold;

            if (this.MainConnection.IsRouter)
            {
                int heightShift = (int)(ConnectionNameHeight * scaleFactorHeight * (1.8f - 0.8f * scaleFactorHeight) / 2f);

                layoutArea = new Rectangle(ConnectionNameX, StateInformationY - heightShift, ConnectionNameWidth, ConnectionNameHeight);
                layout.DrawString(connectionName, font, Appearance.ForeColor, layoutArea, ContentAlignment.BottomLeft, EllipsisModificationOptions.EllipsisAtEnd);
                
                upperText = string.Empty;
                lowerText = MainConnection.StateDescription;
                lowerFont = Appearance.Fonts.Medium;
            }

            // Width is measured with the caption font even for the lower text, which may use a
            // different font.
            int deviceNameWidth = (int)g.MeasureString(lowerText, font).Width;
            // Scale 1, short text and routers use the standard two-sample layout. Only a long text
            // at another scale falls to the compact SmallBold layout.
            if (scaleFactorHeight == 1 || deviceNameWidth < ConnectionNameWidth || MainConnection.IsRouter)
            {
                // Long text gets a 70 px tall box before the shared adjustment. Both paths then
                // grow 20 px upward, for example (29, 40) becomes (9, 60) and a long text becomes
                // (9, 90).
                if (deviceNameWidth >= ConnectionNameWidth)
                {
                    layoutArea = new Rectangle(ConnectionNameX, ConnectionNameY, ConnectionNameWidth, 70);
                }

                layoutArea.Height += 20;
                layoutArea.Y -= 20;
            
                var samples = new List<TextSample>()
                              {
                                  new TextSample(upperText, font, Appearance.ForeColor, EllipsisModificationOptions.EllipsisBetweenWords, 1f / 3f),
                                  new TextSample(lowerText , lowerFont, Appearance.ForeColor, EllipsisModificationOptions.EllipsisAtEnd, 2f / 3f)
                              };

                layout.AllowWordBreak = true;
                layout.DrawTextSamples(samples, layoutArea, StringAlignment.Far);
            }
                //if resolution is small (*240)
            else
            {
                font = Appearance.Fonts.SmallBold;
                var samples = this.GetLayout(upperText, lowerText, font, g, out layoutArea);

                layout.AllowWordBreak = true;
                layout.DrawTextSamples(samples, layoutArea, StringAlignment.Far);
            }
        }

        /// <summary>
        /// Estimates the lower text's line count by summing word widths without spaces against 200
        /// px. For example, widths 90, 80 and 60 total 230 on the third word, giving 2 lines.
        /// Multi-line text starts higher and gives the caption 20% instead of a third.
        /// </summary>
        private List<TextSample> GetLayout(string upperText, string lowerText, Font font, Graphics g, out Rectangle layoutArea)
        {
            int linesForDevice = 1;
            string[] words = lowerText.Split(' ');
            int wordWidth = 0;

            //Check how many lines are needed to paint the device model
            for (int i = 0; i < words.Length; i++)
            {
                int wordWidthTemp = (int)Math.Ceiling(g.MeasureString(words[i], font).Width);
                wordWidth = wordWidth + wordWidthTemp;

                if (wordWidth > ConnectionNameWidth)
                {
                    linesForDevice++;
                    wordWidth = wordWidthTemp;
                }
            }

            var point = ConnectionNameY - font.Height;
            var textAreaProportion = 1f / 3f;
            var lowerTextProportion = 2f / 3f;
            
            if (linesForDevice > 1)
            {
                // With font height 12 this gives 29 - 12 - 6 = 11, and the area height becomes 40
                // + 2 * 12 = 64. The integer division drops half-pixel remainders.
                point = ConnectionNameY - font.Height - font.Height / 2;
                textAreaProportion = 0.2f;
                lowerTextProportion = 0.8f;
            }

            layoutArea = new Rectangle(ConnectionNameX, point, ConnectionNameWidth, ConnectionNameHeight + (linesForDevice * font.Height));
            var samples = new List<TextSample>()
                              {
                                  new TextSample(upperText, font, Appearance.ForeColor, EllipsisModificationOptions.EllipsisBetweenWords, textAreaProportion),
                                  new TextSample(lowerText, font, Appearance.ForeColor, EllipsisModificationOptions.EllipsisAtEnd, lowerTextProportion)
                              };
            
            return samples;
        }

        /// <summary>
        /// Same word-width line estimate as GetLayout. Two or more lines start two font heights
        /// above the name anchor, and one line starts one height above. For example, height 11
        /// gives Y 7 and height 62 for two lines, or Y 18 and height 51 for one.
        /// </summary>
        private Rectangle GetLayoutArea(string connectionName, Font font, Graphics g)
        {
            Rectangle newRectangle;

            //Check how many lines the full connection name will need
            int lines = 1;
            var words = connectionName.Split(' ');
            int wordWidth = 0;

            for (int i = 0; i < words.Length; i++)
            {
                var wordWidthTemp = (int)Math.Ceiling(g.MeasureString(words[i], font).Width);
                wordWidth = wordWidth + wordWidthTemp;

                if (wordWidth > ConnectionNameWidth)
                {
                    lines++;
                    wordWidth = wordWidthTemp;
                }
            }

            //Create a new layout
            int y;

            if (lines > 1)
            {
                y = ConnectionNameY - (font.Height * 2);
            }
            else
            {
                y = ConnectionNameY - font.Height;
            }

            newRectangle = new Rectangle(ConnectionNameX, y, ConnectionNameWidth, ConnectionNameHeight + (lines * font.Height));

            return newRectangle;
        }

        /// <summary>
        /// Stacks the name and state description in the name area, spanning to the right edge. The
        /// height is the measured sum but never under 40, for example 18 + 15 = 33 is raised to 40.
        /// A temporary Graphics is created only for the measuring.
        /// </summary>
        private void DrawStateDescription(string connectionName, Font font, Color color, StringLayout layout)
        {
            var samples = new List<TextSample>()
                              {
                                  new TextSample(connectionName, font, color, EllipsisModificationOptions.EllipsisBetweenWords, 0.5f),
                                  new TextSample(MainConnection.StateDescription, Appearance.Fonts.Medium, color, EllipsisModificationOptions.EllipsisBetweenWords, 0.5f)
                              };

            Graphics g = CreateGraphics();
            float nameHeight = g.MeasureString(connectionName, font).Height;
            float stateHeight = g.MeasureString(MainConnection.StateDescription, Galrotro.View.Shared.Appearance.Fonts.Medium).Height;
            g.Dispose();
            var combinedheight = (int)(nameHeight + stateHeight);
            var bottom = combinedheight > ConnectionNameHeight ? combinedheight : ConnectionNameHeight;
            var layoutArea = new Rectangle(ConnectionNameX, ConnectionNameY, Width - ConnectionNameX, bottom);

            layout.AllowWordBreak = true;
            layout.DrawTextSamples(samples, layoutArea, StringAlignment.Far);
        }

        /// <summary>
        /// Returns when there is no connection. The signal image itself is shown by the
        /// signalStrength widget set up in UpdateView.
        /// </summary>
        private void PaintSignalStrength(Graphics g)
        {
            if (MainConnection == null)
            {
                return;
            }
        }
    }
}
