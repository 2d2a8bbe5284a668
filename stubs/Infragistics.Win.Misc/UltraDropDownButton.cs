// Stand-in for Infragistics' Infragistics.Win.Misc.UltraDropDownButton (with SplitButtonDisplayStyle and
// SplitButtonUIElement), written from the callers: a flat button showing its text in its appearance's colours
// (hot-tracked and pressed ones under the mouse) with a drop-down arrow that a draw filter may draw instead; a
// click shows its pop-up item below it.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    public enum SplitButtonDisplayStyle { Default, DropDownButtonOnly, ButtonOnly, SplitButton }

    /// <summary>The drop-down (arrow) part of a drop-down button.</summary>
    public class SplitButtonUIElement : UIElement
    {
        public SplitButtonUIElement(UIElement parent) : base(parent) { }
    }

    public class UltraDropDownButton : Control
    {
        private bool hot, pressed;

        public UltraDropDownButton()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                     | ControlStyles.SupportsTransparentBackColor, true);
            Appearance = new Appearance();
            HotTrackAppearance = new Appearance();
            PressedAppearance = new Appearance();
            Appearance.PropChanged += (s, e) => Invalidate();
            UseAppStyling = true;
        }

        public Appearance Appearance { get; set; }
        /// <summary>
        /// Only the back colours of these two appearances are read when painting, and changing them
        /// does not repaint. Infragistics also applies their other settings, such as the fore
        /// colour, while the mouse is over the button or pressing it.
        /// </summary>
        public Appearance HotTrackAppearance { get; set; }
        public Appearance PressedAppearance { get; set; }
        /// <summary>
        /// UseAppStyling, UseOsThemes and ButtonStyle are only stored here and never change how the
        /// button is drawn, whereas in Infragistics they choose its look.
        /// </summary>
        public bool UseAppStyling { get; set; }
        public DefaultableBoolean UseOsThemes { get; set; }
        public SplitButtonDisplayStyle Style { get; set; }
        public UIElementButtonStyle ButtonStyle { get; set; }
        public IUIElementDrawFilter DrawFilter { get; set; }

        /// <summary>What the button drops down.</summary>
        public IPopupItem PopupItem { get; set; }

        public override bool AutoSize { get { return base.AutoSize; } set { base.AutoSize = value; } }

        protected override void OnMouseEnter(EventArgs e) { hot = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { hot = false; pressed = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnMouseDown(MouseEventArgs e) { pressed = e.Button == MouseButtons.Left; Invalidate(); base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { pressed = false; Invalidate(); base.OnMouseUp(e); }
        protected override void OnTextChanged(EventArgs e) { Invalidate(); base.OnTextChanged(e); }

        /// <summary>
        /// Any click on an enabled button shows the pop-up below its left edge, whatever Style
        /// says. In Infragistics' SplitButton style, only a click on the arrow part drops it down,
        /// and a click on the button part just raises Click.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (PopupItem != null && Enabled) PopupItem.Show(new PopupInfo(this, PointToScreen(new Point(0, Height))));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var back = pressed && !PressedAppearance.BackColor.IsEmpty ? PressedAppearance.BackColor
                : hot && !HotTrackAppearance.BackColor.IsEmpty ? HotTrackAppearance.BackColor : Appearance.BackColor;
            if (!back.IsEmpty) using (var brush = new SolidBrush(back)) e.Graphics.FillRectangle(brush, ClientRectangle);

            var fore = !Enabled && !Appearance.ForeColorDisabled.IsEmpty ? Appearance.ForeColorDisabled
                : !Appearance.ForeColor.IsEmpty ? Appearance.ForeColor : ForeColor;
            var flags = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine
                | (Appearance.TextHAlign == HAlign.Left ? TextFormatFlags.Left
                   : Appearance.TextHAlign == HAlign.Right ? TextFormatFlags.Right : TextFormatFlags.HorizontalCenter);
            var textRect = new Rectangle(2, 0, Width - 16, Height);
            var image = Appearance.Image as Image;
            if (image != null)
            {
                e.Graphics.DrawImage(image, 2, (Height - image.Height) / 2, image.Width, image.Height);
                textRect = new Rectangle(image.Width + 4, 0, Width - image.Width - 18, Height);
            }
            TextRenderer.DrawText(e.Graphics, Text, Font, textRect, fore, flags);

            if (Style == SplitButtonDisplayStyle.ButtonOnly) return;
            var arrowElement = new SplitButtonUIElement(null) { Rect = new Rectangle(Width - 14, 0, 14, Height) };
            var drawParams = new UIElementDrawParams(arrowElement, e.Graphics, new AppearanceData { ForeColor = fore, BackColor = back });
            var phases = DrawFilter != null ? DrawFilter.GetPhasesToFilter(ref drawParams) : DrawPhase.None;
            bool drawn = false;
            foreach (DrawPhase phase in Enum.GetValues(typeof(DrawPhase)))
                if (phase != DrawPhase.None && (phases & phase) != 0) drawn |= DrawFilter.DrawElement(phase, ref drawParams);
            if (drawn) return;
            int cx = Width - 8, cy = Height / 2;
            using (var brush = new SolidBrush(fore))
                e.Graphics.FillPolygon(brush, new[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 2) });
        }
    }
}
