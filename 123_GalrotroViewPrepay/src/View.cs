/*
 * Shows the prepay groups as a two-column table: a bold caption row for each group, followed by
 * one row per PrepayButtonTool with its picture box on the left and its tooltip text on the right.
 * The layout is built once, the first time Groups is set; after that, EnableUSSD only refreshes
 * each picture box's enabled state from its tool.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.View;
using Galrotro.LogEngine;
using Galrotro.View.Shared;

namespace Galrotro.View.Prepay
{
    internal sealed class View : RoundedBorderControl, IPrepayPageView, IMinimumWidthRequired
    {
        private const int LEFTMARGIN = 20;

        private readonly List<PagePictureBox> pictureBoxes;

        /// <summary>
        /// Guards the Groups setter, so later assignments are ignored.
        /// </summary>
        private bool initialized;

        private readonly int tableColumnsCount = 2;
        private readonly int displayMargin = 5;
        private readonly int rowHeight = 50;

        #region IView Members

        bool IView.Visible
        {
            get
            {
                return Visible;
            }
            set
            {
                Visible = value;
            }
        }

        bool IView.Enabled
        {
            get
            {
                return Enabled;
            }
            set
            {
                Enabled = value;
            }
        }

        #endregion

        #region Constructors

        public View()
        {
            pictureBoxes = new List<PagePictureBox>(4);
        }

        #endregion

        #region IPrepayPageView Members

        /// <summary>
        /// Only the first value assigned builds the controls. Assigning null still sets
        /// initialized, so no table is ever built after that.
        /// </summary>
        public IList<IGroup> Groups
        {
            set
            {
                if (!initialized)
                {
                    InitializeComponent(value);
                }

                initialized = true;
            }
        }
        
        public void Init()
        {
        }

        /// <summary>
        /// Works only on the picture boxes built by InitializeComponent, so it has no effect before
        /// Groups is set.
        /// </summary>
        public void EnableUSSD()
        {
            foreach (var pictureBox in pictureBoxes)
            {
                pictureBox.UpdateEnabledFromTool();
            }
        }

        #endregion

        public void SetMinimumWidth(int width)
        {
            // Takes off the horizontal margin so that margin plus control fits within the given
            // width, for example 400 with a margin total of 10 gives a minimum width of 390.
            MinimumSize = new Size(width - Margin.Size.Width, 0);
        }
        #region InitializeComponent

        /// <summary>
        /// Makes one row per group caption plus one per tool: two groups with three tools in all
        /// give 5 rows and a height of 5 × 50 = 250. Each group's caption row spans both columns,
        /// its tools follow on the next rows, and the next caption comes right after them.
        /// </summary>
        private void InitializeComponent(IList<IGroup> groups)
        {
            SuspendLayout();

            if (groups != null)
            {
                int rowCount = groups.Count;

                foreach (IGroup group in groups)
                {
                    rowCount += group.Count;
                }

                TableLayoutPanel tableLayoutPanel = new TableLayoutPanel();
                tableLayoutPanel.BackColor = Appearance.ControlBackColor;
                tableLayoutPanel.Dock = DockStyle.Fill;
                tableLayoutPanel.RowCount = rowCount;
                tableLayoutPanel.ColumnCount = tableColumnsCount;

                for (int i = 0; i < rowCount; i++)
                {
                    tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, rowHeight));
                    tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize)); // this applies when the tooltip is on 2 lines..
                }

                tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
                tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 75F));


                int rowIndex = 0;

                foreach (IGroup group in groups)
                {
                    Label groupHeadLabel = CreateLabel(group.Caption + ":", false);

                    tableLayoutPanel.Controls.Add(groupHeadLabel, 0, rowIndex);

                    tableLayoutPanel.SetColumnSpan(groupHeadLabel, tableColumnsCount);

                    foreach (ITool tool in group.AllTools)
                    {

                        PrepayButtonTool prepayButtonTool = tool as PrepayButtonTool;

                        if (prepayButtonTool != null)
                        {
                            rowIndex++;

                            PagePictureBox pictureBox = new PagePictureBox(prepayButtonTool);
                            Label label = CreateLabel(prepayButtonTool.SharedProps.ToolTipText, true);

                            tableLayoutPanel.Controls.Add(pictureBox, 0, rowIndex);
                            tableLayoutPanel.Controls.Add(label, 1, rowIndex);

                            pictureBoxes.Add(pictureBox);
                        }
                    }
                    rowIndex++;
                }

                Dock = DockStyle.Top;

                Height = rowCount*rowHeight;

                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = AutoScaleMode.Font;
                this.BackColor = Color.White;

                DisplayMargin = displayMargin;

                Controls.AddRange(new Control[] { tableLayoutPanel });

                ResumeLayout();
            }
            
            ResumeLayout();
        }

        /// <summary>
        /// small picks the normal font for tool descriptions; otherwise the bold font is used for
        /// group captions.
        /// </summary>
        private Label CreateLabel(string text, bool small)
        {
            Font font = small ? Appearance.Fonts.Normal : Appearance.Fonts.NormalBold;

            Label label = new AntiAliasedLabel
            {
                AutoSize = true,
                Font = font,
                Text = text,
                ForeColor = Appearance.ForeColor,
                BackColor = Appearance.ControlBackColor,
                TextAlign = ContentAlignment.MiddleLeft,
                Anchor = AnchorStyles.Left,
                Margin = new Padding(LEFTMARGIN, 0, 0, 0)
            };

            // Passes label clicks on to this control's Click, so clicking a label acts like
            // clicking the view.
            label.Click += (object sender, EventArgs e) => OnClick(e);
            // Right-to-left reading is turned on only when the current UI culture is a
            // right-to-left one.
            if (Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                label.RightToLeft = RightToLeft.Yes;
            }
            return label;
        }

        #endregion
    }
}
