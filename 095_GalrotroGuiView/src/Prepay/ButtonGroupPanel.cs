/*
 * A rounded-border control that lays out groups of tools in a two-column TableLayoutPanel. A group
 * with a caption gets a caption row spanning both columns. Each tool then gets its own row, with
 * its picture in column 0 and its label in column 1. The row count is computed before any control
 * is added, and every row is a fixed 50 pixels, so PanelHeight equals rows times 50. A null or
 * empty list leaves the panel unbuilt and PanelHeight at 0.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.View.Shared;
using Appearance = Galrotro.View.Shared.Appearance;

namespace Galrotro.Gui.View.Prepay
{
    class ButtonGroupPanel : RoundedBorderControl
    {
        private const int TableColumnsCount = 2;
        private const int RowHeight = 50;
        private const int DefaultDisplayMargin = 5;
        /// <summary>
        /// Zero until SetupPanel receives at least one group; it is then filled by GetNumberOfRows.
        /// </summary>
        int numberOfRows;
        TableLayoutPanel panel;

        internal int PanelHeight
        {
            get { return numberOfRows * RowHeight; }
        }

        internal void SetupPanel(IList<ICustomViewGroup> groups)
        {
            if (groups == null || groups.Count == 0)
                return;

            panel = new TableLayoutPanel();
            SuspendLayout();
            GetNumberOfRows(groups);
            SetPanelProperties();

            CreateRows();
            CreateColumns();

            int index = 0;
            // The foreach casts each entry to CustomViewGroup and each tool to CustomViewTool. Any
            // other implementation throws InvalidCastException.
            foreach (CustomViewGroup group in groups)
            {
                // For example, take a captioned group with two tools followed by an uncaptioned
                // group with one tool. The caption goes in row 0, the tools in rows 1 and 2, and
                // index ends at 3. The second group steps back to 2, its tool lands in row 3, and
                // index ends at 4. That matches the four rows counted in advance.
                CreateGroupCaption(group, ref index);

                foreach (CustomViewTool tool in group.Tools)
                {
                    index++;
                    panel.Controls.Add(tool.PictureBox, 0, index);
                    panel.Controls.Add(tool.Label, 1, index);
                }
                index++;
            }

            DisplayMargin = DefaultDisplayMargin;
            Controls.Add(panel);
            ResumeLayout();
        }

        private void CreateGroupCaption(CustomViewGroup group, ref int i)
        {
            if (!String.IsNullOrEmpty(group.Caption))
            {
                var caption = new CustomViewLabel(String.Format("{0}:", group.Caption));
                caption.Font = Appearance.Fonts.NormalBold;
                panel.Controls.Add(caption, 0, i);
                panel.SetColumnSpan(caption, TableColumnsCount);
            }
            else
            {
                // Stepping back lets the first tool's index++ reuse the row a caption would have
                // taken, so no empty row is left.
                i--;
            }
        }

        private void CreateColumns()
        {
            // The picture column gets 25 percent of the width and the label column 75 percent.
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25));
            panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 75));
        }

        private void CreateRows()
        {
            for (int i = 0; i < numberOfRows; i++)
            {
                // The row height must match the RowHeight used by PanelHeight, or the control's
                // height would not fit its rows.
                panel.RowStyles.Add(new RowStyle(SizeType.Absolute, RowHeight));
            }
        }

        private void SetPanelProperties()
        {
            // This docks the ButtonGroupPanel itself, not only the inner table.
            Dock = DockStyle.Fill;
            panel.BackColor = Appearance.ControlBackColor;
            panel.Dock = DockStyle.Fill;
            panel.RowCount = numberOfRows;
            panel.ColumnCount = TableColumnsCount;
        }

        /// <summary>
        /// The count must equal the rows SetupPanel fills: one per non-empty caption plus one per
        /// tool.
        /// </summary>
        private void GetNumberOfRows(IList<ICustomViewGroup> groups)
        {
            numberOfRows = 0;
            foreach (var group in groups)
            {
                if (!String.IsNullOrEmpty(@group.Caption))
                {
                    numberOfRows++;
                }
                numberOfRows += group.Tools.Count;
            }
        }
    }
}
