/*
 * Renders a list-only combo box whose entries are drawn by the control itself, so each entry's
 * text can be aligned left, centre or right. The constructor turns on fixed-height owner drawing,
 * and OnDrawItem then paints every entry using the TextAlign value.
 */
using Galrotro.Contracts.View;
using System.Windows.Forms;
using System.Drawing;

namespace Galrotro.View.Shared
{
    public sealed class AlignedDelayComboBox : DelayComboBox
    {
        public AlignedDelayComboBox(IValidator validator,
            IOptionConverter converter)
            : base(validator, converter)
        {
            // OwnerDrawFixed is what makes OnDrawItem run; without it the entries are painted by
            // the system and TextAlign is ignored.
            this.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.DropDownStyle = ComboBoxStyle.DropDownList;
            this.TextAlign = HorizontalAlignment.Left;
            this.FlatStyle = FlatStyle.Standard;
        }

        public new System.Windows.Forms.DrawMode DrawMode
        {
            get
            {
                return base.DrawMode;
            }
            // The setter is private, so outside code cannot turn owner drawing off and bypass the
            // alignment.
            private set
            {
                base.DrawMode = value;
            }
        }

        public new ComboBoxStyle DropDownStyle
        {
            get
            {
                return base.DropDownStyle;
            }
            set
            {
                base.DropDownStyle = value;
            }
        }

        /// <summary>
        /// This is read each time an entry is painted, and setting it does not itself trigger a
        /// repaint.
        /// </summary>
        public HorizontalAlignment TextAlign
        {
            get;
            set;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {

            e.DrawBackground();
            
            string s = string.Empty;

            // An index of -1 means there is no entry to draw, so s stays empty and only the
            // background and focus rectangle are painted.
            if (e.Index >= 0)
            {
                s = this.Items[e.Index].ToString();
            }

            TextFormatFlags textAlign = TextFormatFlags.Default;
            switch (this.TextAlign)
            {
                case HorizontalAlignment.Center:
                    textAlign = TextFormatFlags.HorizontalCenter;
                    break;
                case HorizontalAlignment.Right:
                    textAlign = TextFormatFlags.Right;
                    break;
                case HorizontalAlignment.Left:
                    // TextFormatFlags.Default draws left-aligned text, so Left and any other value
                    // share this branch.
                    textAlign = TextFormatFlags.Default;
                    break;
                default:
                    textAlign = TextFormatFlags.Default;
                    break;
            }

            TextRenderer.DrawText(e.Graphics, s, e.Font, e.Bounds, e.ForeColor, textAlign);

            e.DrawFocusRectangle();
        }

    }
}
