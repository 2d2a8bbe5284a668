/*
 * Turns a command, caption, tooltip and image into a menu item that shows the image before its
 * text, scaled to fit. Clicking the item runs the command, if one was given, with the item as
 * sender.
 */
using System;
using System.ComponentModel.Design;
using JetBrains.Annotations;
using Galrotro.Gui.Interfaces.View;
using WFill = System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.View.Shared
{
    public class AccountStripItem : WFill.ToolStripMenuItem, IMenuItemTool
    {
        private ICommand Command { get; set; }

        public AccountStripItem(ICommand command, string caption, string tooltip, System.Drawing.Image image)
        {
            // The caption must be non-empty, but the command may be null; a null command makes
            // every click do nothing.
            if (String.IsNullOrEmpty(caption))
                throw new ArgumentNullException("caption");

            Command = command;

            TextImageRelation = WFill.TextImageRelation.ImageBeforeText;
            DisplayStyle = WFill.ToolStripItemDisplayStyle.ImageAndText;

            Click += OnToolClick;

            Text = caption;
            Image = image;
            ToolTipText = tooltip;
            ImageScaling = WFill.ToolStripItemImageScaling.SizeToFit;
        }

        void OnToolClick(object sender, EventArgs e)
        {
            if (Command != null)
                Command.Execute(this, e);
        }

        /// <summary>
        /// The explicit interface member forwards to the menu item's own Visible, so both views of
        /// visibility stay the same.
        /// </summary>
        bool IMenuItemTool.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }
    }
}
