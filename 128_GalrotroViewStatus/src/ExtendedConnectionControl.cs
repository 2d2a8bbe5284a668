/*
 * Draws one main connection's summary inside a parent control: a connect button, throughput
 * figures, an information element, a preferred star, and a VPN image with its label.
 * SetConnectionState passes the connection to each child. It reloads the VPN image and text only
 * when the indicator changes, then re-centres the information element and the star. The button is
 * a real control added to the parent and is moved on every location or size change. The VPN image
 * and text are painted directly in OnPaint. Clicking the button raises ConnectingClicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.Data;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
    internal class ExtendedConnectionControl : UIElement
    {
        private const int CONNECTION_ATTRIBUTE_DEFAULT_TOP = 0;
        /// <summary>
        /// Right-edge offsets in pixels. The VPN image slot starts VPN_IMAGE_OFFSET left of Right
        /// and is VPN_DEFAULT_WIDTH wide. RIGHT_OFFSET is the gap from the right edge to both the
        /// button's left side and the VPN text box.
        /// </summary>
        private const int VPN_IMAGE_OFFSET = 60;
        private const int VPN_DEFAULT_WIDTH = 32;
        private const int RIGHT_OFFSET = 156;

        public event MisaliaAction ConnectingClicked;

        private readonly IDisplayResolution displayResolutionProvider;
        /// <summary>
        /// This text is empty while the indicator is None, so OnPaint then draws no VPN label.
        /// </summary>
        private string vpnText = string.Empty;

        private DataThroughputControl throughputControl;

        private ConnectButton btnConnect;

        /// <summary>
        /// Holds the last indicator that was applied. It is compared on every update, so images and
        /// strings are fetched only when the indicator changes.
        /// </summary>
        private VpnIndicator vpnIndicator;

        private Image vpnImage;

        private ExtendedConnectionInformationUIElement connectionAttribute;
        private PreferredStarUIElement preferredStar;

        public ExtendedConnectionControl(Control parent, IDisplayResolution displayResolutionProvider) : base(parent)
        {
            if (displayResolutionProvider == null)
            {
                throw new ArgumentNullException("displayResolutionProvider");
            }

            this.displayResolutionProvider = displayResolutionProvider;
            vpnText = string.Empty;

            InitializeComponent();
        }

        public void SetConnectionState(IMainConnection mainConnection, IImageProvider imageProvider, bool canHaveFocus)
        {
            // A null connection is ignored, and every child keeps its previous state.
            if (mainConnection == null)
            {
                return;
            }

            btnConnect.Update(mainConnection);
            // The single flag controls both tab order and whether the button can take focus.
            btnConnect.TabStop = canHaveFocus;
            btnConnect.CanFocus = canHaveFocus;

            connectionAttribute.Update(mainConnection);

            VpnIndicator indicator = mainConnection.VPNIndicator;

            if (vpnIndicator != indicator)
            {
                vpnIndicator = indicator;

                // A value not listed in these cases leaves the previous image and text in place.
                switch (vpnIndicator)
                {
                    case VpnIndicator.None:
                        {
                            vpnImage = null;
                            vpnText = string.Empty;
                            break;
                        }
                    case VpnIndicator.Connected:
                        {
                            vpnText = Strings.ConnectionIndLabel;
                            vpnImage = Images.VPN_connected_25x29;
                            break;
                        }
                    case VpnIndicator.ConnectionLost:
                        {
                            vpnText = Strings.ConnectionIndLabel;
                            vpnImage = Images.VPN_connection_lost_25x29;
                            break;
                        }
                    case VpnIndicator.NotRequired:
                        {
                            vpnText = Strings.ConnectionIndLabel;
                            vpnImage = Images.VPN_not_required_25x29;
                            break;
                        }
                }
            }

            preferredStar.Update(mainConnection);
            throughputControl.SetConnectionState(mainConnection);

            // This runs after the children are updated, so the centring below uses their current
            // widths.
            LayoutAttributes();
        }

        private void InitializeComponent()
        {
            throughputControl = new DataThroughputControl(this, displayResolutionProvider) {Location = Location};

            // Connect Button
            btnConnect = new ConnectButton(Images.Connect_button_active_121x39, Images.Connect_button_inactive_121x39)
                {
                    TextOffsetY = 8,
                    HoverImage = Images.Connect_button_mouse_over_121x39,
                    PressedImage = Images.Connect_button_mouse_down_121x39
                };

            btnConnect.LeftMouseButtonClick += ChangeConnectionState;
            AddToParent(btnConnect);

            // Connection Attribute UI Element
            connectionAttribute = new ExtendedConnectionInformationUIElement(this);
            
            // Preferred UI Element Icon
            preferredStar = new PreferredStarUIElement(this);
        }

        protected override void OnVisibleChanged(bool value)
        {
            base.OnVisibleChanged(value);
            // The button is a separate control, so it has to be shown or hidden explicitly to
            // follow this element's resolved visibility.
            btnConnect.Visible = VisibleResolved;
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);

            throughputControl.Location = Location;

            PositionButton();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            PositionButton();
        }

        private void ChangeConnectionState(object sender, EventArgs e)
        {
            // The delegate is copied to a local before the null check, so a handler removed
            // between the check and the call cannot cause a null invocation.
            MisaliaAction action = ConnectingClicked;

            if (action != null)
            {
                action();
            }
        }

        private void PositionButton()
        {
            // For example, at X 10 with a width of 600, the button's X is 10 + 600 - 156 = 454, on
            // the same top line.
            btnConnect.Location = new Point(Location.X + Size.Width - RIGHT_OFFSET, Location.Y);
        }

        private void LayoutAttributes()
        {
            float ratio = displayResolutionProvider.GuiScaleFactor.Width;
            // The information element and the star are centred on a column 219 scaled pixels left
            // of Right. For example, Right 700 at scale 1.25 gives 273 and a column at 427, so a
            // 40-wide star sits at X 407.
            int left = Right - (int)(219 * ratio);
            connectionAttribute.Location = new Point(left - connectionAttribute.Width / 2, Top);
            preferredStar.Location = new Point(left - preferredStar.Width / 2, throughputControl.DownloadArrowY);
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            int vpnImageHeight;

            int top = throughputControl.DownloadArrowY;

            int modifiedLeft;

            if (vpnImage != null)
            {
                vpnImageHeight = vpnImage.Height;

                // Centres the image within the slot. For example, Right 700 and a 25-wide image
                // give 640 + (32 - 25) / 2 = 643.
                modifiedLeft = Right - VPN_IMAGE_OFFSET + (VPN_DEFAULT_WIDTH - vpnImage.Width) / 2;
                ImageUtil.DrawImage(g, vpnImage, modifiedLeft, top);
            }
            else
            {
                // With no image, the text box falls back to a height of 30 px.
                vpnImageHeight = 30;
            }

            // The box spans Right - 156 to Right - 62 and is right-aligned, so the label ends just
            // before the image slot at Right - 60.
            var bounds = new Rectangle(Left + Width - RIGHT_OFFSET, top,
                                       94, vpnImageHeight);

            var layout = new StringLayout(g);
            layout.DrawString(
                              vpnText, Appearance.Fonts.Normal, Appearance.ForeColor, bounds, ContentAlignment.MiddleRight);
        }
    }
}
