/*
 * Shows one radio-button entry for each market segment in the assigned view data and writes the
 * user's pick back into that data's SelectedMarketSegment. Setting MarketSegmentViewData clears
 * the table and rebuilds it. Each segment gets a radio button spanning two auto-sized rows, with a
 * bold name label beside it and a wrapping description below. Clicking either label checks the
 * radio.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Resources;

namespace Galrotro.View.Options.AccountType
{
	public partial class AccountTypeSelectionOptionsControl : UserControl
	{
		#region Private members

		/// <summary>
		/// Backing store for MarketSegmentViewData. It is null until the property is first set, and
		/// the builders read it through the property.
		/// </summary>
		IAccountAndMarketSegmentViewData marketSegmentViewData;

		#endregion

		#region Constructors
		/// <summary>
		/// Initializes the control
		/// </summary>
		public AccountTypeSelectionOptionsControl()
		{
			InitializeComponent();
		}

		#endregion

		#region Events

		#endregion

		#region Properties

		public IAccountAndMarketSegmentViewData MarketSegmentViewData
		{
			get { return marketSegmentViewData; }
			// Each assignment rebuilds the table from scratch; clearing rows and controls first
			// keeps repeated assignments from stacking entries. A null value throws once the
			// builder reads its segment list.
			set
			{
				marketSegmentViewData = value;
				tableLayoutPanelMarketSegments.RowStyles.Clear();
				tableLayoutPanelMarketSegments.Controls.Clear();
				this.BuildMarketSegmentTable();
			}
		}

		#endregion

		#region Methods

		#region populating methods

		private void BuildMarketSegmentTable()
		{
			// Row 0 is a fixed 10-pixel spacer, so segment rows start at index 1. With two
			// segments, rows 1-2 hold the first and rows 3-4 the second.
			this.tableLayoutPanelMarketSegments.RowStyles.Add(new RowStyle(SizeType.Absolute, 10));

			foreach (var marketSegment in MarketSegmentViewData.MarketSegmentViewModels)
			{
				AddMarketSegmentRow(marketSegment);
			}
		}

		private void AddMarketSegmentRow(IMarketSegmentViewModel marketSegment)
		{
			var radioButton = new RadioButton { AutoSize = true };

			// Runs on every Checked change of this button without looking at the new state, and
			// stores this row's segment in the shared view data.
			radioButton.CheckedChanged += ((sender, e) =>
			                               {
			                               	MarketSegmentViewData.SelectedMarketSegment = marketSegment;
			                               });

			var labelName = CreateLabel(marketSegment.DisplayName, new Padding(0));
			labelName.Font = new Font(labelName.Font, FontStyle.Bold);
			labelName.Click += ((sender, e) =>
			                    {
			                    	radioButton.Checked = true;
			                    });

			var labelDescription = CreateLabel(marketSegment.Description, new Padding(0, 0, 0, 15));
			labelDescription.Click += ((sender, e) =>
			                           {
                                         radioButton.Checked = true;
			                           });

			// RowStyles.Add returns the new row's index, which is then used as the cell row for
			// the radio and the name.
			int descriptionRow = tableLayoutPanelMarketSegments.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanelMarketSegments.Controls.Add(radioButton, 0, descriptionRow);
			tableLayoutPanelMarketSegments.Controls.Add(labelName, 1, descriptionRow);

			descriptionRow = tableLayoutPanelMarketSegments.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			FlowLayoutPanel fPanel = new FlowLayoutPanel() { AutoSize = true, WrapContents = true };
			fPanel.Controls.Add(labelDescription);
			tableLayoutPanelMarketSegments.Controls.Add(fPanel, 1, descriptionRow);

			tableLayoutPanelMarketSegments.SetRowSpan(radioButton, 2);

			// This is a reference comparison. Checking the radio here also fires the handler
			// above, which stores the same segment again.
			if(MarketSegmentViewData.SelectedMarketSegment == marketSegment)
			{
				radioButton.Checked = true;
			}
		}

		private Label CreateLabel(string text, Padding margin)
		{
			return new Label { AutoSize = true, Anchor = AnchorStyles.Left, Text = text, Margin = margin };
		}

		#endregion

		#endregion
	}
}
