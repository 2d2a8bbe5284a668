/*
 * Shows one radio-button choice per market segment from an IAccountAndMarketSegmentViewData and
 * writes the user's pick back to that data's SelectedMarketSegment. Assigning
 * MarketSegmentViewData clears the table and rebuilds it, so no choices appear until the property
 * is set. Each segment takes two table rows: the radio button spans both, with a bold name beside
 * it on the first and a wrapped description on the second. Clicking either label checks the
 * button.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Galrotro.Core.Contracts;

namespace Galrotro.Gui.View.Options.AccountType
{
    internal class AccountTypeSelectionOptionsControl : UserControl
    {
        /// <summary>
        /// Source of the segment list and holder of the current selection; null until the property
        /// setter runs.
        /// </summary>
        private IAccountAndMarketSegmentViewData marketSegmentViewData;

        #region Designer
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private TableLayoutPanel tableLayoutPanelMarketSegments;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanelMarketSegments = new System.Windows.Forms.TableLayoutPanel();
            this.SuspendLayout();
            // 
            // tableLayoutPanelMarketSegments
            // 
            this.tableLayoutPanelMarketSegments.AutoScroll = true;
            this.tableLayoutPanelMarketSegments.AutoSize = true;
            this.tableLayoutPanelMarketSegments.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanelMarketSegments.ColumnCount = 2;
            this.tableLayoutPanelMarketSegments.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanelMarketSegments.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMarketSegments.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelMarketSegments.MaximumSize = new System.Drawing.Size(380, 350);
            this.tableLayoutPanelMarketSegments.MinimumSize = new System.Drawing.Size(380, 0);
            this.tableLayoutPanelMarketSegments.Name = "tableLayoutPanelMarketSegments";
            this.tableLayoutPanelMarketSegments.Size = new System.Drawing.Size(380, 0);
            this.tableLayoutPanelMarketSegments.TabIndex = 4;
            // 
            // AccountTypeSelectionOptionsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.tableLayoutPanelMarketSegments);
            this.Name = "StartOptionsControl";
            this.Size = new System.Drawing.Size(383, 76);
            this.tableLayoutPanelMarketSegments.ResumeLayout(false);
            this.tableLayoutPanelMarketSegments.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion
       
        internal AccountTypeSelectionOptionsControl()
        {
            InitializeComponent();
        }

        internal IAccountAndMarketSegmentViewData MarketSegmentViewData
        {
            get { return marketSegmentViewData; }
            set
            {
                marketSegmentViewData = value;

                // Row styles and controls are both cleared so a rebuild starts again at row index
                // 0 rather than appending after the old rows. A null value gets past this point
                // but fails in BuildMarketSegmentTable when it reads the segment list.
                tableLayoutPanelMarketSegments.RowStyles.Clear();
                tableLayoutPanelMarketSegments.Controls.Clear();

                BuildMarketSegmentTable();
            }
        }

        private void BuildMarketSegmentTable()
        {
            // Row 0 is a fixed 10-pixel spacer, so the first segment gets rows 1 and 2 and the
            // second gets rows 3 and 4.
            tableLayoutPanelMarketSegments.RowStyles.Add(new RowStyle(SizeType.Absolute, 10));

            foreach (var marketSegment in MarketSegmentViewData.MarketSegmentViewModels)
                {
                    AddMarketSegmentRow(marketSegment);
                }
        }

        

        private void AddMarketSegmentRow(IMarketSegmentViewModel marketSegment)
        {
            RadioButton radioButton = new RadioButton();
            radioButton.AutoSize = true;
            // Runs on every change of this button's Checked state and assigns the segment this row
            // was built for, which the closure captures.
            radioButton.CheckedChanged +=
                delegate { MarketSegmentViewData.SelectedMarketSegment = marketSegment; };

            Label nameLabel = CreateLabel(marketSegment.DisplayName, new Padding(0));
            nameLabel.Font = new System.Drawing.Font(nameLabel.Font, System.Drawing.FontStyle.Bold);
            nameLabel.Click += delegate { radioButton.Checked = true; };

            Label descriptionLabel = CreateLabel(marketSegment.Description, new Padding(0, 0, 0, 15));
            descriptionLabel.Click += delegate { radioButton.Checked = true; };

            // RowStyles.Add returns the new style's index, and that index is used as the row for
            // the controls.
            int rowIdx = tableLayoutPanelMarketSegments.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableLayoutPanelMarketSegments.Controls.Add(radioButton, 0, rowIdx);
            tableLayoutPanelMarketSegments.Controls.Add(nameLabel, 1, rowIdx);

            rowIdx = tableLayoutPanelMarketSegments.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            FlowLayoutPanel flp = new FlowLayoutPanel { AutoSize = true, WrapContents = true };
            flp.Controls.Add(descriptionLabel);
            tableLayoutPanelMarketSegments.Controls.Add(flp, 1, rowIdx);

            // Spanning two rows keeps the button in column 0 beside both the name and the
            // description.
            tableLayoutPanelMarketSegments.SetRowSpan(radioButton, 2);

            // Checking the button for the already selected segment also raises CheckedChanged,
            // which assigns that same segment again.
            if (MarketSegmentViewData.SelectedMarketSegment == marketSegment)
            {
                radioButton.Checked = true;
            }
        }

        private Label CreateLabel(string text, Padding margin)
        {
            return new Label
                       {
                           AutoSize = true,
                           Anchor = AnchorStyles.Left,
                           Text = text,
                           Margin = margin
                       };
        }
    }
}
