/*
 * Displays one SwitchingBehaviourMode as a list entry with an icon, a title and a description
 * stacked beside it. When InitializeSubComponents runs, it builds the child controls, fills them
 * from Item, and routes clicks on any child to the item's own click handling. Whenever the item
 * gets a parent, its width is tied to the parent's width minus the item's margin, and it is
 * re-tied on each later resize of the parent. Height is left free, so a long description can wrap
 * and make the item taller.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Data;
using Galrotro.View.Shared;
using Appearance = Galrotro.View.Shared.Appearance;
using Strings = Galrotro.Resources.Strings;
using Images = Galrotro.Resources.Images;
using StringsResolverProxy = Galrotro.Resources.StringsResolverProxy;

namespace Galrotro.Gui.View.AbcHelp
{
    internal sealed class AbcBehaviorListItem : ListItem<SwitchingBehaviourMode>
    {
        #region Private properties

        private IContainer components;
        private PictureBox picture;
        private TableLayoutPanel tableLayoutPanel1;
        private AntiAliasedLabel labelTitle;
        private AntiAliasedLabel labelDescription;

        #endregion

        #region Constructors

        /// <summary>
        /// No controls exist yet at this point; the mode is handed to the base, and
        /// SelectImageAndTitle later reads it back through Item.
        /// </summary>
        internal AbcBehaviorListItem(SwitchingBehaviourMode mode)
            : base(mode)
        { }

        #endregion

        #region Overridden protected methods

        protected override void InitializeSubComponents()
        {
            // This must come before SelectImageAndTitle and the handler hookups, because the
            // labels, picture and table are null until InitializeControl creates them.
            InitializeControl();

            SelectImageAndTitle(Item);

            // The children cover the item's whole surface and take their own clicks, so each click
            // is re-raised on the item itself; the event arguments keep the child's coordinates,
            // not the item's.
            labelTitle.MouseClick += (sender, e) => OnMouseClick(e);
            labelDescription.MouseClick += (sender, e) => OnMouseClick(e);
            tableLayoutPanel1.MouseClick += (sender, e) => OnMouseClick(e);
            picture.MouseClick += (sender, e) => OnMouseClick(e);

        }   
        
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // Parent is null when the item is removed from its container, and there is then no
            // width to match.
            if (Parent == null)
                return;

            // Sizes the item to the parent it has just joined, then follows every resize of that
            // parent.
            AdjustWidth();

            //signup
            Parent.Resize += (sender, ea) => AdjustWidth();
        }
        #endregion


        #region Public methods

        /// <summary>
        /// Locks the item and its table to the parent's width minus Margin.Size.Width, which is the
        /// left plus right margin; for example, a 400-pixel parent with a margin of 3 on each side
        /// gives 394. A height of 0 means no lower bound in MinimumSize and no upper bound in
        /// MaximumSize, so only the height can grow with wrapped text.
        /// </summary>
        public void AdjustWidth()
        {
            if (Parent == null) return;

            MinimumSize = new Size(Parent.Width - Margin.Size.Width, 0);
            tableLayoutPanel1.MinimumSize = new Size(Parent.Width - Margin.Size.Width, 0);
            tableLayoutPanel1.MaximumSize = new Size(Parent.Width - Margin.Size.Width, 0);

        }       
        #endregion

        #region Overridden methods

        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only on an explicit dispose, but the base is called
            // in both cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// A mode other than the three handled ones matches no case, so the placeholder texts from
        /// InitializeControl stay and no image is set; only the Prompt description is passed
        /// through StringsResolverProxy.GetString.
        /// </summary>
        private void SelectImageAndTitle(SwitchingBehaviourMode item)
        {
            switch (item)
            {
                case SwitchingBehaviourMode.Automatic:
                    labelTitle.Text = Strings.AutomaticConnection;
                    picture.Image = Images.Automatic_32x32;
                    labelDescription.Text = Strings.AutomaticABCDescription;
                    break;
                case SwitchingBehaviourMode.Prompt:
                    labelTitle.Text = Strings.PromptConnection;
                    picture.Image = Images.Prompt_32x32;
                    labelDescription.Text = StringsResolverProxy.GetString(Strings.PromptABCSetModeDescription);
                    break;
                case SwitchingBehaviourMode.Manual:
                    labelTitle.Text = Strings.AbcOffToolName;
                    picture.Image = Images.Off_32x32;
                    labelDescription.Text = Strings.ManualABCDescription;
                    break;
            }
        }

        /// <summary>
        /// Lays out a two-by-two table: the picture sits in column 0 across both rows, the title in
        /// row 0 of column 1, and the description in row 1. Column 1 is set to 100 percent, so the
        /// text takes whatever width AdjustWidth leaves after the picture.
        /// </summary>
        private void InitializeControl()
        {
            this.picture = new System.Windows.Forms.PictureBox();
            this.labelTitle = new AntiAliasedLabel();
            this.labelDescription = new AntiAliasedLabel();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.picture)).BeginInit();
            // Layout is suspended while properties are set, so each change does not trigger its
            // own pass; the suspensions are resumed at the end in reverse order.
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // picture
            // 
            this.picture.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.picture.Location = new System.Drawing.Point(3, 3);
            this.picture.Name = "picture";
            // The row span can be set before the picture is added at column 0; it takes effect
            // once the table holds the control.
            this.tableLayoutPanel1.SetRowSpan(this.picture, 2);
            this.picture.Size = new System.Drawing.Size(100, 50);
            // AutoSize makes the box match the image chosen later, so the 100 by 50 size above
            // does not last.
            this.picture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picture.TabIndex = 0;
            this.picture.TabStop = false;
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.BackColor = System.Drawing.Color.Transparent;
            this.labelTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelTitle.Font = new System.Drawing.Font("Galrotro Rg", 16F);
            this.labelTitle.ForeColor = Appearance.ForeColor;
            this.labelTitle.Location = new System.Drawing.Point(109, 0);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(116, 30);
            this.labelTitle.TabIndex = 1;
            this.labelTitle.Text = "labelTitle";
            // 
            // labelDescription
            // 
            this.labelDescription.AutoSize = true;
            this.labelDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelDescription.Font = new System.Drawing.Font("Galrotro Rg", 10F);
            this.labelDescription.ForeColor = Appearance.ForeColor;
            this.labelDescription.Location = new System.Drawing.Point(109, 30);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(116, 26);
            this.labelDescription.TabIndex = 2;
            this.labelDescription.Text = "labelDescription";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.labelDescription, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelTitle, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.picture, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(228, 56);
            this.tableLayoutPanel1.TabIndex = 3;
            // 
            // AbcBehaviorListItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "AbcBehaviorListItem";
            this.Size = new System.Drawing.Size(234, 62);
            ((System.ComponentModel.ISupportInitialize)(this.picture)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            // ResumeLayout(false) followed by PerformLayout gives one layout pass over the
            // finished table instead of one per resume.
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
