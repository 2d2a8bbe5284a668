using System;
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// An item of an ordered list (devices, shortcuts): its image, its text, an optional check box
    /// and a small indicator (its place in the order) on the left. The check box does not check
    /// itself: a click is reported through OnCheckedChanged and the owner sets Checked.
    /// </summary>
    public class OrderedListItem<T> : ListItem<T>, IOrderedListItem
    {
        private const int IndicatorWidth = 20;

        private CheckBox checkBox;
        private bool checkBoxShown = true;
        private Button button;
        private bool showImageDisabled;
        private Label indicatorLabel;
        private Image image;
        private Size imageSize;
        private IndicatorMode indicatorMode;

        public event EventHandler CheckedChanged;

        public event EventHandler ButtonClick;

        public OrderedListItem(T item)
            : base(item)
        {
        }

        public bool Checked
        {
            get { return checkBox.Checked; }
            set { checkBox.Checked = value; }
        }

        public string CheckBoxText
        {
            get { return checkBox.Text; }
            set { checkBox.Text = value; }
        }

        public bool IsCheckboxVisible
        {
            get { return checkBox.Visible; }
            set
            {
                checkBoxShown = value;
                checkBox.Visible = value;
                RepositionControls();
            }
        }

        public bool IsCheckboxEnabled
        {
            get { return checkBox.Enabled; }
            set { checkBox.Enabled = value; }
        }

        /// <summary>
        /// The item's settings button, left of the check box; hidden until the owner shows it.
        /// </summary>
        public bool IsButtonVisible
        {
            get { return button.Visible; }
            set
            {
                button.Visible = value;
                RepositionControls();
            }
        }

        /// <summary>
        /// Paints the image greyed out.
        /// </summary>
        public bool ShowImageDisabled
        {
            get { return showImageDisabled; }
            set
            {
                showImageDisabled = value;
                Invalidate();
            }
        }

        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The size the image is drawn in; empty: its own size.
        /// </summary>
        public Size ImageSize
        {
            get { return imageSize; }
            set
            {
                imageSize = value;
                Invalidate();
            }
        }

        public bool IsButtonEnabled
        {
            get { return button.Enabled; }
            set { button.Enabled = value; }
        }

        public string Indicator
        {
            get { return indicatorLabel.Text; }
            set { indicatorLabel.Text = value; }
        }

        public IndicatorMode IndicatorMode
        {
            get { return indicatorMode; }
            set
            {
                indicatorMode = value;
                indicatorLabel.Visible = value == IndicatorMode.ShowAlways || value == IndicatorMode.Black || (value == IndicatorMode.ShowIfGrouped && Group != null);
                indicatorLabel.ForeColor = value == IndicatorMode.Black ? Color.Black : ForeColor;
                RepositionControls();
            }
        }

        /// <summary>
        /// The area the item's parts are laid out in: the client area inside the margin.
        /// </summary>
        protected virtual Rectangle PositioningRectangle
        {
            get
            {
                var rectangle = ClientRectangle;
                rectangle.Inflate(-DisplayMargin, -DisplayMargin);
                return rectangle;
            }
        }

        protected override void InitializeSubComponents()
        {
            indicatorLabel = new Label { AutoSize = false, TextAlign = ContentAlignment.MiddleCenter, BackColor = Color.Transparent, Visible = false };
            checkBox = new CheckBox { AutoSize = true, AutoCheck = false, BackColor = Color.Transparent };
            checkBox.Click += (sender, e) => OnCheckedChanged();
            button = new Button { AutoSize = true, Text = Galrotro.Resources.Strings.ButtonEdit, Visible = false };
            button.Click += (sender, e) => OnButtonClick();
            Controls.Add(indicatorLabel);
            Controls.Add(checkBox);
            Controls.Add(button);
        }

        protected virtual void OnCheckedChanged()
        {
            var handler = CheckedChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnButtonClick()
        {
            var handler = ButtonClick;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Places the indicator on the left and the check box on the right of the positioning area.
        /// </summary>
        protected void RepositionControls()
        {
            var area = PositioningRectangle;
            indicatorLabel.Bounds = new Rectangle(area.Left, area.Top, IndicatorWidth, area.Height);
            checkBox.Location = new Point(area.Right - checkBox.Width, area.Top + (area.Height - checkBox.Height) / 2);
            // The check box's own state: its Visible reads false until the item is shown.
            int buttonRight = checkBoxShown ? checkBox.Left - DisplayMargin : area.Right;
            button.Location = new Point(buttonRight - button.Width, area.Top + (area.Height - button.Height) / 2);
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            RepositionControls();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var area = PositioningRectangle;
            int x = area.Left + (indicatorLabel.Visible ? IndicatorWidth : 0);
            if (image != null)
            {
                var size = imageSize.IsEmpty ? image.Size : imageSize;
                if (showImageDisabled)
                {
                    ControlPaint.DrawImageDisabled(e.Graphics, image, x, area.Top + (area.Height - image.Height) / 2, BackColor);
                }
                else
                {
                    e.Graphics.DrawImage(image, x, area.Top + (area.Height - size.Height) / 2, size.Width, size.Height);
                }
                x += size.Width + DisplayMargin;
            }
            int right = button.Visible ? button.Left : checkBox.Visible ? checkBox.Left : area.Right;
            new StringLayout(e.Graphics).DrawString(Text, Font, ForeColor, new Rectangle(x, area.Top, Math.Max(0, right - x), area.Height), ContentAlignment.MiddleLeft);
        }
    }
}
