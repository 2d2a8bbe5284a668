/*
 * Shows the amount of data transferred, only when the connection's display flags include Transfer.
 * Update splits the transfer text into a value and a unit through setters that set the updated
 * flag only when the text changes. Update then clears the flag and invalidates once. OnPaint draws
 * the value top-left and the unit bottom-left of one text rectangle.
 */
namespace Galrotro.Gui.View.Status
{
    using System.Drawing;
    using System.Windows.Forms;

    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal class UsageUIElement : UnitAndValueUIElement
    {
        internal int TextLayoutHeight { get; set; }

        private string usage;

        private string Usage
        {
            get 
            { 
                return this.usage; 
            }

            set 
            {
                // An equal value leaves the flag alone, so unchanged text causes no repaint.
                if (this.usage == value)
                {
                    return;
                }

                this.updated = true;
                this.usage = value;
            }
        }

        private string usageUnit;

        private string UsageUnit
        {
            get 
            { 
                return this.usageUnit; 
            }

            set 
            {
                if (this.usageUnit == value)
                {
                    return;
                }

                this.updated = true;
                this.usageUnit = value;
            }
        }

        internal override void Update(IMainConnection connection)
        {
            Visible = (connection.StatusToDisplay & ConnectionStatusDisplay.Transfer) != ConnectionStatusDisplay.None;

            // A hidden element skips both the base update and the text extraction.
            if (!Visible)
            {
                return;
            }

            base.Update(connection);
            this.ExtractUsage(connection);

            if (this.updated)
            {
                this.updated = false;
                this.Invalidate();
            }
        }

        private void ExtractUsage(IMainConnection mainConnection)
        {
            // Example: "35 MB" gives value "35" and unit "MB". A single word or empty text sets
            // both to empty, which counts as a change if they previously held text.
            var usages = mainConnection.CurrentDataTransfer.Split(' ');
            if (usages.Length > 1)
            {
                Usage = usages[0];
                UsageUnit = usages[1];
            }
            else
            {
                Usage = string.Empty;
                UsageUnit = string.Empty;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (!VisibleResolved)
            {
                return;
            }

            if (!e.ClipRectangle.IntersectsWith(ClientRectangle))
            {
                return;
            }

            base.OnPaint(e);

            var layout = new StringLayout(e.Graphics);
            // The text area starts at the base text offset and fills the rest of the element.
            var textRectangle = new Rectangle
            {
                X = Left + base.TextOffset.Width,
                Y = Top + base.TextOffset.Height,
                Width = Width - base.TextOffset.Width,
                Height = Height - base.TextOffset.Height
            };

            // Paint the Usage text
            layout.DrawString(Usage, this.valueFont, ForeColor, textRectangle, ContentAlignment.TopLeft);

            // Paint the Usage Unit text
            layout.DrawString(UsageUnit, this.unitFont, ForeColor, textRectangle, ContentAlignment.BottomLeft);
        }

        internal UsageUIElement(UIElement parent, IManagedToolTipLogicModel managedToolTip)
            : base(parent, managedToolTip, Images.Data_volume_active, Images.Data_volume_inactive)
        {
            this.TooltipText = Strings.TooltipDataTransferredSymbol;
        }
    }
}
