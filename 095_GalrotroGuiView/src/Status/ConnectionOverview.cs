/*
 * Draws one summary row for the main connection. On the left are the type and name, or a
 * special-state link in place of the name; on the right are a signal-strength image, a connected
 * or disconnected text and a green or grey circle. UpdateFromConnection is the entry point: it
 * copies what it needs from the IMainConnection into fields, recomputes the link and signal-image
 * positions, then invalidates so that OnPaint draws from those fields. Until the first update,
 * ConnectionState is null and OnPaint draws nothing. Router connections use a second layout, with
 * the texts in the lower half and the images lifted by 7 scaled pixels. All horizontal positions
 * derive from Right and the GUI scale factor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Data;
using Galrotro.Gui.Interfaces;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;
using Appearance = Galrotro.View.Shared.Appearance;

namespace Galrotro.Gui.View.Status
{
    internal sealed class ConnectionOverview : UIElement
    {
        #region Local Constants

        /// <summary>
        /// Only the height is fixed; the width starts at 0.
        /// </summary>
        private const int DEFAULT_HEIGHT = 58;
        /// <summary>
        /// SignalStrengthX scales this by the GUI width factor and then adds back 52 unscaled
        /// pixels, so at factor 1 the signal column starts 242 pixels left of Right.
        /// </summary>
        private const int SIGNAL_STRENGTH_OFFSET = 294;
        /// <summary>
        /// Unscaled gap from SignalStrengthX to the start of the connected/disconnected text.
        /// </summary>
        private const int SIGNAL_STRENGTH_DEFAULT_WIDTH = 46;
        /// <summary>
        /// Unscaled distance from Right to the left edge of the circle image.
        /// </summary>
        private const int CONNECTION_STATE_IMAGE_OFFSET = 56;

        /// <summary>
        /// Static and loaded on first use in UpdateFromConnection, so all instances share the two
        /// circle images.
        /// </summary>
        private static Image imgGreenCircle;
        private static Image imgGreyCircle;

        #endregion

        #region Local Variables

        private readonly IDisplayResolution displayResolutionProvider;
        /// <summary>
        /// Created with the parent control. Its Image is set by UpdateFromConnection, and its
        /// Location and Size by LayoutSignalStrength from that image.
        /// </summary>
        private readonly LabelledImage signalStrength;
        private readonly SpecialConnectionStateLink linkSpecialState;

        private IMainConnection connection;
        private bool isRouter;
        private bool routerIsNotConnected;
        /// <summary>
        /// Left edge of the router network name, set by LayoutSignalStrength two scaled pixels left
        /// of the signal image. When no image is laid out, it keeps its previous value.
        /// </summary>
        private int connectionNameX;
        #endregion
        
        #region Public Events

        /// <summary>
        /// Raised with the link's current SpecialState when the link is clicked.
        /// </summary>
        internal event Action<SpecialState> LinkClicked;

        #endregion

        #region Public Properties

        private Image ConnectionState { get; set; }

        private string ConnectionName { get; set; }

        private string ConnectionType { get; set; }

        private string ConnectionStateText { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Order matters here. isRouter is stored before CalculateLinkSizeAndLocation so that the
        /// link takes the router layout, and signalStrength.Image is set before
        /// LayoutSignalStrength, which positions the control from the image size. A null connection
        /// throws on the first line.
        /// </summary>
        internal void UpdateFromConnection(IMainConnection connection, IImageProvider imageProvider)
        {
            bool isSmsOnly = connection.ServiceMode == ServiceType.Sms;
            bool isDialUp = connection.ServiceMode == ServiceType.DialUp;

            this.connection = connection;
            isRouter = connection.IsRouter;

            // Dial-up gets no signal image, which makes LayoutSignalStrength return early and
            // leaves the signal control where it was.
            signalStrength.Image = isDialUp ? null : imageProvider.GetSignalStrengthImage(
                                                        connection.ConnectionStrength, connection.IsPacketSwitching);
            signalStrength.TooltipText = connection.SignalStrengthDescription;

            ConnectionType = connection.ServiceTypeName;
            // An SMS-only connection gets an empty name, which sends OnPaint to the type-only
            // layout.
            ConnectionName = isSmsOnly ? string.Empty : connection.ConnectionName;
            // OnPaint reads this to keep drawing a router's state text and circle even when there
            // is no signal image.
            routerIsNotConnected = connection.Service.State == State.RouterIsNotConnected;

            CalculateLinkSizeAndLocation();

            if (connection.IsConnected)
            {
                // Loaded on the first connected update and reused after that; the grey circle
                // below follows the same pattern.
                if (imgGreenCircle == null)
                {
                    imgGreenCircle = Images.Connected_green_circle;
                }

                ConnectionState = imgGreenCircle;
                ConnectionStateText = Strings.ConnectLabel;
            }
            else
            {
                if (imgGreyCircle == null)
                {
                    imgGreyCircle = Images.Not_connected_grey_circle;
                }

                ConnectionState = imgGreyCircle;
                ConnectionStateText = Strings.DisconnectLabel;
            }

            // The link updates itself from the connection. Its Visible state then decides whether
            // DrawConnectionNameAndType draws the name.
            linkSpecialState.UpdateFromConnection(connection);

            LayoutSignalStrength(connection.Service.State);

            // Nothing is drawn here; Invalidate queues a repaint that runs OnPaint with the new
            // values.
            Invalidate();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Positions depend on Right and Height, so the link is recomputed on each resize. The
        /// signal image is only repositioned on the next UpdateFromConnection.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            CalculateLinkSizeAndLocation();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Null until the first UpdateFromConnection, and that call also sets connection, which
            // the router branch reads.
            if (ConnectionState == null)
            {
                return;
            }

            Graphics g = e.Graphics;

            var layout = new StringLayout(g);
            int topOffset = 0;

            if (isRouter)
            {
                DrawRouterStateDescription(layout, Appearance.ForeColor);
                if (!string.IsNullOrEmpty(connection.ConnectionName))
                {
                    DrawRouterNetworkName(layout, Appearance.ForeColor);
                }

                // A connected router without a signal image stops after its texts. The state text
                // and circle are drawn only when there is a signal image or the router reports
                // RouterIsNotConnected.
                if (signalStrength.Image == null && !routerIsNotConnected)
                {
                    return;
                }

                // Uses the same upward shift as LayoutSignalStrength, so the circle lines up with
                // the signal image; at scale 1.5 it is (int)10.5 = 10.
                topOffset = (int)(7 * displayResolutionProvider.GuiScaleFactor.Height);
            }
            else
            {
                if (string.IsNullOrEmpty(ConnectionName))
                {
                    DrawConnectionTypeOnly(layout, Appearance.ForeColor);
                }
                else
                {
                    DrawConnectionNameAndType(layout, Appearance.ForeColor);
                }
            }

            // Example with Right 400, Left 0 and scale 1: SignalStrengthX = 400 - 294 + 52 = 158,
            // the text X = 158 + 46 = 204 and the circle X = 400 - 56 = 344, so the text box is
            // 141 wide. For a router with Height 58, its height is 58 - 14 = 44.
            var textAreaRect = new Rectangle(ConnectionStateTextX, Top,
                                             ConnectionStateTextWidth + 1, Height - 2 * topOffset);

            layout.UseRightToLeft = false;
            layout.DrawString(ConnectionStateText, Appearance.Fonts.Normal, Appearance.ForeColor, textAreaRect,
                              ContentAlignment.MiddleRight, true);

            int connectionState_x = ConnectionStateImageX;
            // Centres the circle vertically, then lifts it by topOffset; for example, Height 58
            // with a 20-pixel image and no offset gives Top + 19.
            int connectionState_y = Top + (Height - ConnectionState.Height) / 2 - topOffset;

            ImageUtil.DrawImage(g, ConnectionState, connectionState_x, connectionState_y);
        }

        /// <summary>
        /// Centres the signal image on a point 219 scaled pixels left of Right and centres it
        /// vertically, lifted by the router offset. It then derives connectionNameX from the
        /// image's left edge. It must run after signalStrength.Image has been set for the current
        /// connection.
        /// </summary>
        private void LayoutSignalStrength(State state)
        {
            int topOffset = 0;

            if (isRouter)
            {
                // A router in the RouterIsNotApn state shows no signal image and leaves
                // connectionNameX unchanged.
                if (state == State.RouterIsNotApn)
                {
                    signalStrength.Image = null;
                    return;
                }

                topOffset = (int)(7 * displayResolutionProvider.GuiScaleFactor.Height);
            }

            if (signalStrength.Image == null)
            {
                return;
            }

            int signalStrength_x = Right - (int)(219 * displayResolutionProvider.GuiScaleFactor.Width);
            int signalStrength_y = Top + (Height - signalStrength.Image.Height) / 2 - topOffset;

            // Subtracting half the width centres the image on that point: Right 400, scale 1 and a
            // 30-wide image give 400 - 219 - 15 = 166, so connectionNameX becomes 164.
            signalStrength_x -= signalStrength.Image.Size.Width / 2;

            signalStrength.Location = new Point(signalStrength_x, signalStrength_y);
            signalStrength.Size = signalStrength.Image.Size;

            connectionNameX = signalStrength_x - (int)(2 * displayResolutionProvider.GuiScaleFactor.Width);
        }

        #endregion

        #region Private Methods

        private void OnLinkClicked()
        {
            // Copying the delegate first means the null check and the call use the same value,
            // even if a handler is removed in between.
            Action<SpecialState> handler = LinkClicked;
            if (handler != null)
            {
                handler(linkSpecialState.SpecialState);
            }
        }

        /// <summary>
        /// Routers get the link a quarter of the way down, with a bold underlined font. Other
        /// connections put it at mid-height and leave its font and alignment as they are. In both
        /// cases the link spans from Left to SignalStrengthX and is half the row high.
        /// </summary>
        private void CalculateLinkSizeAndLocation()
        {
            // Guards calls that arrive before the constructor has created the link.
            if (linkSpecialState == null)
            {
                return;
            }


            int y = Top + (Height / 2);
            if (isRouter)
            {
                y = Top + (Height / 4);
                linkSpecialState.Font = Appearance.Fonts.WithStyle( Appearance.Fonts.NormalBold, FontStyle.Bold | FontStyle.Underline);
                linkSpecialState.ForeColor = Appearance.ForeColor;
                linkSpecialState.TextAlign = ContentAlignment.TopLeft;
            }

            linkSpecialState.Location = new Point(Left, y);
            // SignalStrengthX already holds a scaled offset, so the width is used as it is.
            linkSpecialState.Size = new Size((int)ConnectionSpecificationWidth, Height / 2);
        }

        /// <summary>
        /// Computed in floating point and then truncated: scale 1.25 and Right 400 give 400 - 367.5
        /// + 52 = 84.5, returned as 84.
        /// </summary>
        private int SignalStrengthX
        {
            get { return (int)(Right - (SIGNAL_STRENGTH_OFFSET * displayResolutionProvider.GuiScaleFactor.Width) + 52); }
        }

        /// <summary>
        /// The space from Left to the signal column, used as the width of every left-hand text box
        /// and of the link.
        /// </summary>
        private float ConnectionSpecificationWidth
        {
            get
            {
                return SignalStrengthX - Left;
            }
        }

        private int ConnectionStateTextX
        {
            get { return SignalStrengthX + SIGNAL_STRENGTH_DEFAULT_WIDTH; }
        }

        /// <summary>
        /// Depends only on the scale factor, as 294 × factor − 154; that gives 140 at factor 1.
        /// </summary>
        private int ConnectionStateTextWidth
        {
            get { return ConnectionStateImageX - ConnectionStateTextX; }
        }

        private int ConnectionStateImageX
        {
            get { return Right - CONNECTION_STATE_IMAGE_OFFSET; }
        }

        /// <summary>
        /// The type is drawn bottom-aligned in the upper half. The name is drawn in the link's
        /// rectangle only while the link is hidden, so a visible link takes the name's place.
        /// </summary>
        private void DrawConnectionNameAndType(StringLayout layout, Color foreColor)
        {
            var nameRect = new Rectangle(Left, Top, (int)ConnectionSpecificationWidth, Height / 2);
            layout.DrawString(ConnectionType, Appearance.Fonts.NormalBold, foreColor,  nameRect,  ContentAlignment.BottomLeft, true);
            
            if (!linkSpecialState.Visible)
            {
                layout.DrawString(ConnectionName, Appearance.Fonts.Normal, foreColor, new Rectangle(linkSpecialState.Location, linkSpecialState.Size), ContentAlignment.TopLeft);
            }
        }

        /// <summary>
        /// Used when there is no name: the type is centred vertically over the full height.
        /// </summary>
        private void DrawConnectionTypeOnly(StringLayout layout, Color foreColor)
        {
            var typeRect = new Rectangle(Left, Top, (int)ConnectionSpecificationWidth, Height);
            layout.DrawString(ConnectionType, Appearance.Fonts.NormalBold, foreColor, typeRect, ContentAlignment.MiddleLeft, true);            
        }

        /// <summary>
        /// In the router layout, the state description sits in the lower half, starting at Left.
        /// </summary>
        private void DrawRouterStateDescription(StringLayout layout, Color foreColor)
        {
            var stateRect = new Rectangle(Left, Top + Height / 2, (int)ConnectionSpecificationWidth, Height / 2);
            layout.DrawString(connection.StateDescription, Appearance.Fonts.Normal, foreColor,
                        stateRect, ContentAlignment.MiddleLeft, true);                
        }

        /// <summary>
        /// The box starts at connectionNameX but takes ConnectionSpecificationWidth as its width,
        /// so its width is measured from connectionNameX rather than from Left.
        /// </summary>
        private void DrawRouterNetworkName(StringLayout layout, Color foreColor)
        {
            var nameRect = new Rectangle(connectionNameX, Top + Height / 2, (int)ConnectionSpecificationWidth, Height / 2);
            layout.DrawString(ConnectionName, Appearance.Fonts.NormalBold, foreColor,
                              nameRect, ContentAlignment.MiddleLeft, true);            
        }

        #endregion

        #region C'Tor / D'Tor

        /// <summary>
        /// displayResolutionProvider is required because every position scales by it. The link and
        /// the signal image are separate controls created with parent.
        /// </summary>
        internal ConnectionOverview(Control parent, IDisplayResolution displayResolutionProvider,
                                    IManagedToolTipLogicModel managedToolTip)
            : base(parent, managedToolTip)
        {
            if (displayResolutionProvider == null)
            {
                throw new ArgumentNullException("displayResolutionProvider");
            }

            this.displayResolutionProvider = displayResolutionProvider;

            Size = new Size(0, DEFAULT_HEIGHT);
            linkSpecialState = new SpecialConnectionStateLink(parent, this.managedToolTip)
            {
                Font = Appearance.Fonts.WithStyle( Appearance.Fonts.Normal, FontStyle.Underline),
                ForeColor = Appearance.ForeColor,
                TextAlign = ContentAlignment.TopLeft
            };
            // The link gets a WLAN and a dial-up update strategy before any UpdateFromConnection
            // call.
            linkSpecialState.SetStrategy(new StatusViewWlanUpdateStrategy());
            linkSpecialState.SetStrategy(new StatusViewDialUpUpdateStrategy());
            // Clicks on the link are forwarded through OnLinkClicked to LinkClicked.
            linkSpecialState.Click += (sender, e) => OnLinkClicked();

            signalStrength = new LabelledImage(parent, this.managedToolTip);
            // Lays out the link once with the initial non-router settings; OnResize and
            // UpdateFromConnection redo it later.
            CalculateLinkSizeAndLocation();
        }

        #endregion
    }
}
