/*
 * Draws the extended status area for the main connection. It owns a throughput display, a connect
 * button, a connection information element and a preferred star, and it paints the VPN text and
 * image itself. SetConnectionState passes new connection data to each child, resets the VPN image
 * and text only when the indicator changes, and then centres the information element and the star.
 * The connect button is added to the parent, so moves, resizes and visibility changes are passed
 * on to it by hand.
 */
namespace Galrotro.Gui.View.Status
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Galrotro.Data;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal class ExtendedConnectionControl : UIElement
    {
        private const int CONNECTION_ATTRIBUTE_DEFAULT_TOP = 0;
        /// <summary>
        /// The VPN image slot starts this many pixels left of the right edge and is
        /// VPN_DEFAULT_WIDTH wide; narrower images are centred in it.
        /// </summary>
        private const int VPN_IMAGE_OFFSET = 60;
        private const int VPN_DEFAULT_WIDTH = 32;
        /// <summary>
        /// The connect button and the VPN text box both start this many pixels left of the right
        /// edge.
        /// </summary>
        private const int RIGHT_OFFSET = 156;
        
        private readonly IDisplayResolution displayResolutionProvider;
        private DataThroughputControl throughputControl;
        /// <summary>
        /// Last indicator seen, so the VPN image and text are reassigned only when it changes.
        /// </summary>
        private VpnIndicator vpnIndicator;
        private Image vpnImage;
        private String vpnText = string.Empty;
        private ExtendedConnectionInformationUIElement connectionAttribute;
        private PreferredStarUIElement preferredStar;

        internal event Action ConnectingClicked;

        private ConnectButton btnConnect;

        internal void SetConnectionState(IMainConnection mainConnection, IImageProvider imageProvider, bool canHaveFocus)
        {
            if (mainConnection is null)
            {
                return;
            }

            btnConnect.Update(mainConnection);
            btnConnect.TabStop = canHaveFocus;
            btnConnect.CanFocus = canHaveFocus;

            connectionAttribute.Update(mainConnection);

            var newVpnIndicator = mainConnection.VPNIndicator;

            if (this.vpnIndicator != newVpnIndicator)
            {
                this.vpnIndicator = newVpnIndicator;

                switch (this.vpnIndicator)
                {
                    // NotConnected clears both, so OnPaint draws no image and an empty label; the
                    // other three states share one label and differ only in their image.
                    case VpnIndicator.NotConnected:
                        this.vpnImage = null;
                        this.vpnText = string.Empty;
                        break;
                    case VpnIndicator.Connected:
                        this.vpnText = Strings.ConnectionIndLabel;
                        this.vpnImage = Images.VPN_connected_25x29;
                        break;
                    case VpnIndicator.Broken:
                        this.vpnText = Strings.ConnectionIndLabel;
                        this.vpnImage = Images.VPN_connection_lost_25x29;
                        break;
                    case VpnIndicator.NotRequired:
                        this.vpnText = Strings.ConnectionIndLabel;
                        this.vpnImage = Images.VPN_not_required_25x29;
                        break;
                }
            }

            preferredStar.Update(mainConnection);
            throughputControl.SetConnectionState(mainConnection);

            // Layout runs after the children are updated, because the star's top is read from the
            // throughput control.
            this.LayoutAttributes();
        }

        private void InitializeComponent()
        {
            throughputControl = new DataThroughputControl(this, displayResolutionProvider, managedToolTip);
            throughputControl.Location = this.Location;

            btnConnect = new ConnectButton(Images.Connect_button_active_121x39, Images.Connect_button_inactive_121x39) { TextOffsetY = 8, HoverImage = Images.Connect_button_mouse_over_121x39, PressedImage = Images.Connect_button_mouse_down_121x39 };
            btnConnect.LeftMouseButtonClick += this.ChangeConnectionState;
            this.AddToParent(btnConnect);

            connectionAttribute = new ExtendedConnectionInformationUIElement(this, managedToolTip);

            preferredStar = new PreferredStarUIElement(this, managedToolTip);
        }

        protected override void OnVisibleChanged(bool value)
        {
            base.OnVisibleChanged(value);
            // The button lives in the parent rather than in this element, so it has to copy this
            // element's resolved visibility.
            btnConnect.Visible = this.VisibleResolved;
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            throughputControl.Location = this.Location;

            this.PositionButton();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            this.PositionButton();
        }

        private void ChangeConnectionState(object sender, EventArgs e)
        {
            var eventMethod = this.ConnectingClicked;
            if (eventMethod != null)
            {
                eventMethod();
            }
        }

        private void PositionButton()
        {
            // Example: at X 100 and width 600, the button's left is 100 + 600 - 156 = 544, level
            // with this element's top.
            btnConnect.Location = new Point(this.Location.X + Size.Width - RIGHT_OFFSET, this.Location.Y);
        }

        private void LayoutAttributes()
        {
            var scaleFactor = displayResolutionProvider.GuiScaleFactor.Width;

            var left = this.Right - (int)(219 * scaleFactor);

            // Half the width is subtracted to centre the element on that line; a width of 100
            // gives X 422.
            connectionAttribute.Location = new Point(left - connectionAttribute.Width / 2, this.Top);

            preferredStar.Location = new Point(left - preferredStar.Width / 2, throughputControl.DownloadArrowY);
        }

        internal ExtendedConnectionControl(Control parent, IDisplayResolution displayResolutionProvider, IManagedToolTipLogicModel managedToolTip)
            : base(parent, managedToolTip)
        {
            // Checked before InitializeComponent, because the throughput control and
            // LayoutAttributes depend on the provider.
            if (displayResolutionProvider is null)
            {
                throw new ArgumentNullException(nameof(displayResolutionProvider));
            }

            this.displayResolutionProvider = displayResolutionProvider;
            this.vpnText = string.Empty;

            this.InitializeComponent();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            var vpnRightSideGapBetweenTreeUpAndControlBorder = this.Right - VPN_IMAGE_OFFSET;

            int vpnHeight;
            int vpnY = throughputControl.DownloadArrowY;

            if (this.vpnImage != null)
            {
                vpnHeight = this.vpnImage.Height;
                // Add space to value image at most right-side. VPN image is different size than default size.
                var vpnX = vpnRightSideGapBetweenTreeUpAndControlBorder + ((VPN_DEFAULT_WIDTH - this.vpnImage.Width) / 2);
                // Example: with Right 800 and an image 24 wide, X is 740 + (32 - 24) / 2 = 744.
                ImageUtil.DrawImage(g, this.vpnImage, vpnX, vpnY);
            }
            else
            {
                vpnHeight = 30;
            }

            // The label is right-aligned in a 94-pixel box that ends 62 pixels from the right
            // edge, just left of the image slot.
            Rectangle vpnRectangle = new Rectangle(this.Left + this.Width - RIGHT_OFFSET, vpnY, 94, vpnHeight);

            StringLayout stringLayout = new StringLayout(g);

            stringLayout.DrawString(this.vpnText, Galrotro.View.Shared.Appearance.Fonts.Normal, Galrotro.View.Shared.Appearance.ForeColor, vpnRectangle, ContentAlignment.MiddleRight);
        }
    }
}
