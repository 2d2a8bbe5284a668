using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Resources;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// The minimize, help and close boxes that a borderless view form shows in its top-right
    /// corner in place of the window caption's buttons.
    /// </summary>
    public class ControlBox : UserControl
    {
        private const int BoxSize = 17;

        public event EventHandler Minimize;
        public event EventHandler Help;
        public event EventHandler Close;

        public ControlBox()
        {
            TabStop = false;
            Margin = new Padding(0);
            Anchor = AnchorStyles.Top | AnchorStyles.Right;
            Size = new Size(3 * BoxSize, BoxSize);

            CreateBox(0, Images.minimize_button, Images.minimize_button_hovering, Images.minimize_button_clicking, (s, e) => Raise(Minimize));
            HelpBox = CreateBox(BoxSize, Images.help_button, Images.help_button_hovering, Images.help_button_clicking, (s, e) => Raise(Help));
            CreateBox(2 * BoxSize, Images.close_button, Images.close_button_hovering, Images.close_button_clicking, (s, e) => Raise(Close));
        }

        /// <summary>
        /// The help box; a view may hang its application menu on it.
        /// </summary>
        public Control HelpBox { get; private set; }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent != null)
            {
                Location = new Point(Parent.ClientSize.Width - Width, 0);
                BringToFront();
            }
        }

        private Control CreateBox(int x, Image image, Image hovering, Image clicking, EventHandler click)
        {
            var box = new UserControl { TabStop = false, Size = new Size(BoxSize, BoxSize), Margin = new Padding(0), Location = new Point(x, 0) };
            box.Click += click;
            new HoveringBehavior
                {
                    Appearance = new ControlAppearance { Image = image },
                    HotTrackedAppearance = new ControlAppearance { Image = hovering },
                    ClickedAppearance = new ControlAppearance { Image = clicking }
                }.Attach(box);
            Controls.Add(box);
            return box;
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
