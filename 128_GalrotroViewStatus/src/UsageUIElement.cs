/*
 * Shows the data volume transferred on a connection, with the number above its unit. Update hides
 * the element unless StatusToDisplay includes the Usage flag. Otherwise it splits
 * CurrentDataTransfer into value and unit through setters that raise the base updated flag only on
 * real changes. It then invalidates once and clears the flag. OnPaint draws the value top-left and
 * the unit bottom-left inside a box shifted by TextOffset.
 */
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Contracts.Model;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
    internal class UsageUIElement : UnitAndValueUIElement
    {
        private string usage;
        private string usageUnit;

        public int TextLayoutHeight { get; set; }

        private string Usage
        {
            get { return usage; }

            set
            {
                // Assigning the same string leaves updated untouched, so an unchanged reading
                // causes no repaint.
                if (usage == value)
                {
                    return;
                }

                updated = true;
                usage = value;
            }
        }

        private string UsageUnit
        {
            get { return usageUnit; }

            set
            {
                if (usageUnit == value)
                {
                    return;
                }

                updated = true;
                usageUnit = value;
            }
        }

        public UsageUIElement(UIElement parent) : base(parent, Images.Data_volume_active, Images.Data_volume_inactive)
        {
            TooltipText = Strings.TooltipDataTransferredSymbol;
        }

        public override void Update(IMainConnection connection)
        {
            Visible = (connection.StatusToDisplay & ConnectionStatusComponentsToDisplay.Usage) != 0;

            // A hidden element returns before extraction, so its value and unit stay stale until
            // it is shown again.
            if (!Visible)
            {
                return;
            }

            base.Update(connection);
            ExtractUsage(connection);

            if (updated)
            {
                // The flag is cleared before invalidating, so the next Update starts fresh and
                // repaints only on a new change.
                updated = false;
                Invalidate();
            }
        }

        private void ExtractUsage(IMainConnection mainConnection)
        {
            string usage = mainConnection.CurrentDataTransfer;
            string[] split = usage.Split(' ');

            // "1.2 GB" gives "1.2" and "GB". A string with no space sets both to empty, which
            // counts as a change only if they held text before.
            if (split.Length > 1)
            {
                Usage = split[0];
                UsageUnit = split[1];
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

            // For example, Left 10, Top 5, a size of 80 by 40 and an offset of 30 by 2 give a box
            // at (40, 7) that is 50 by 38.
            var bounds = new Rectangle(Left + TextOffset.Width,
                                       Top + TextOffset.Height,
                                       Width - TextOffset.Width,
                                       Height - TextOffset.Height);

            layout.DrawString(Usage, valueFont, ForeColor, bounds, ContentAlignment.TopLeft);
            layout.DrawString(UsageUnit, unitFont, ForeColor, bounds, ContentAlignment.BottomLeft);
        }
    }
}
