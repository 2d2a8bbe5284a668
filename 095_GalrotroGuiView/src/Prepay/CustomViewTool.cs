/*
 * Pairs an image box and a label for one program so they act as a single tool: a click on either
 * runs the template's command, and Enabled and Visible change both controls together.
 */
using System.Drawing;
using System.Windows.Forms;

using Galrotro.Core.Contracts;
using Galrotro.View.Commands;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.Gui.View.Prepay
{
    internal class CustomViewTool : IToolBase
    {
        /// <summary>
        /// The backing flags start true and are compared before writing, so setting the current
        /// value leaves the controls untouched.
        /// </summary>
        private bool enabled;
        private bool visible;

        internal CustomViewTool(CustomViewToolTemplate customViewToolTemplate, IManagedToolTipLogicModel managedToolTip)
        {
            enabled = true;
            visible = true;
            
            PictureBox = new PagePictureBox(managedToolTip, customViewToolTemplate.Caption, customViewToolTemplate.Image);
            // The picture box shows the program name as its tooltip, while the label shows the
            // program's tooltip text.
            PictureBox.Click += (sender, e) => customViewToolTemplate.Command.Execute();

            Label = new CustomViewLabel(customViewToolTemplate.Tooltip);
            Label.Click += (sender, e) => customViewToolTemplate.Command.Execute();
        }

        public bool Enabled
        {
            get
            {
			    return enabled;
            }
            set
            {
			    if (enabled == value)
			    {
				    return;
                }
                enabled = value;

                // Both controls receive the same value, which keeps the pair in step as long as
                // changes go through this property.
                PictureBox.Enabled = enabled;
                Label.Enabled = enabled;
            }
        }

        public bool Visible
        {
            get
            {
			    return visible;
            }
            set
            {
			    if (visible == value)
			    {
				    return;
                }
                visible = value;

                PictureBox.Visible = visible;
                Label.Visible = visible;
            }
        }
        internal PagePictureBox PictureBox
        {
            get;
            private set;
        }

        internal CustomViewLabel Label
        {
            get;
            private set;
        }
    }
}
