/*
 * Shows a modal dialog where the user picks one market segment from the given view data and
 * commits that choice through the same data object. ShowSelectionWindow must be called to open it:
 * it sets the header image and text, stores the data, builds one radio button with a bold name and
 * a description for each segment, then shows the dialog. Changing a radio button's checked state
 * writes that row's segment to the data at once. OK calls SetData and returns OK, and Cancel
 * returns Abort. With one segment or none, the list and subcaption are hidden and the header is
 * shrunk.
 */
using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;
using Galrotro.View.Shared;
using Galrotro.Resources;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.DataAccessor;
using Galrotro.Gui.Interfaces;
using Galrotro.Platform;
using Galrotro.Data;
using System.Diagnostics;
using System.Globalization;
using Galrotro.LogEngine;
using Appearance = Galrotro.View.Shared.Appearance;


namespace Galrotro.View.SecondaryWindows
{
    public partial class AccountTypeSelectionWindow : Form
    {
        public AccountTypeSelectionWindow()
        {
            Icon = Images.MISALIA_app_icon;

            InitializeComponent();

            BackColor = Appearance.BackColor;

            // The profile lookup may throw, so a fixed title stands in for it.
            try
            {
                Text = OpcoSettings.Profile.DisplayNames.ApplicationName;
            }
            catch
            {
                Text = @"ApplicationName";
            }

            controlButtonPanel.FocussedButton = ControlButtonType.OK;

            // Mirrors the layout for right-to-left cultures.
            RightToLeft = CultureInfo.CurrentCulture.TextInfo.IsRightToLeft ? RightToLeft.Yes : RightToLeft.No;
        }
        
        /// <summary>
        /// Assigned by ShowSelectionWindow before the table is built; every later handler
        /// dereferences it.
        /// </summary>
        protected IAccountAndMarketSegmentViewData data;


        /// <summary>
        /// If showing with the owner throws InvalidOperationException, it retries with no owner. If
        /// that also throws, it sets DialogResult to OK, so the caller still gets OK. The method
        /// returns whatever the DialogResult property holds after the dialog closes.
        /// </summary>
        public DialogResult ShowSelectionWindow(IAccountAndMarketSegmentViewData viewData, Form owner)
        {
            SetInformation();
            data = viewData;
            BuildMarketSegmentTable();
            try
            {
                ShowDialog(owner);
            }
            catch (InvalidOperationException ex)
            {
                UserInterfaceLog.GetLogger().Log(TraceLevel.Info, @"ShowSelectionWindow got {0}", ex.Message);
                try
                {
                    ShowDialog(null);
                }
                catch (Exception ex2)
                {
                    UserInterfaceLog.GetLogger().Log(TraceLevel.Info, @"ShowSelectionWindow got {0}", ex2.Message);
                    DialogResult = DialogResult.OK;
                }
            }
            return DialogResult;
        }

        

        /// <summary>
        /// Derived classes can override this to show a different image and caption.
        /// </summary>
        protected virtual void SetInformation()
        {
            pictureBox.Image = Galrotro.Resources.Images.ImgOptionsAccountType;
            labelCaption.Text = Utilities.ReadResource(@"%RESX:PageAccountTypeTitle");
            labelSubCaption.Text = Utilities.ReadResource(@"%RESX:StringChangeAccountTypeNew");
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Marks the request handled and opens the account-selection help topic before passing
            // the event on.
            hevent.Handled = true;
            DisplayMessages.ShowHelp(this, EnvironmentData.GetInstance().Languages.HelpfileMobileConnect, HelpNavigator.Topic, QualaliaHelpTopics.AccountSelectionHelp);
            base.OnHelpRequested(hevent);
        }

        protected void BuildMarketSegmentTable()
        {
            int i = 0;
            // A fixed 10-pixel spacer row comes first, so the first segment's rows start at index
            // 1.
            tableLayoutPanelMarketSegments.RowStyles.Add(new RowStyle(SizeType.Absolute, 10));
            foreach (var item in data.MarketSegmentViewModels)
            {
                i++;
                AddMarketSegmentRow(item);
            }

            // Zero or one segment leaves nothing to choose, so the list is hidden and the header
            // is cut to the caption table's height.
            if (i <= 1)
            {
                labelSubCaption.Visible = false;
                tableLayoutPanelMarketSegments.Visible = false;
                int width = panelHeader.Width;
                panelHeader.AutoSize = false;
                panelHeader.Size = new Size(width, tableLayoutPanel.Height);
                tableLayoutPanel.Dock = DockStyle.Bottom;
                SizeF textSize;
                using (Graphics g = CreateGraphics())
                {
                    textSize = g.MeasureString(this.Text, Font);
                }
                // The minimum width fits the widest of the measured title and both captions. For
                // example, with 3D borders of 2 pixels, a 32-pixel picture and 200 pixels of text,
                // the width is 2*2+32+200 = 236.
                int textWidth = Math.Max((int)textSize.Width, Math.Max(labelSubCaption.Width, labelCaption.Width));
                int totalWidth = (SystemInformation.Border3DSize.Width * 2) + pictureBox.Width + textWidth;
                MinimumSize = new Size(totalWidth, 0);
            }
        }

        protected virtual void AddMarketSegmentRow(IMarketSegmentViewModel marketSegment)
        {
            RadioButton box = new RadioButton()
            {
                AutoSize = true,
                BackColor = Color.Transparent,
            };
            box.CheckedChanged += (sender, e) => data.SelectedMarketSegment = marketSegment;
            Label boldLabel = CreateLabel(marketSegment.DisplayName, new Padding(0));
            boldLabel.Font = new Font(boldLabel.Font, FontStyle.Bold);
            boldLabel.Click += (sender, e) => box.Checked = true;

            Label description = CreateLabel(marketSegment.Description, new Padding(0, 0, 0, 15));
            description.Click += (sender, e) => box.Checked = true;

            // RowStyles.Add returns the new row's index. Each segment uses two rows: radio and
            // name, then the description under the name.
            int row = tableLayoutPanelMarketSegments.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableLayoutPanelMarketSegments.Controls.Add(box, 0, row);
            tableLayoutPanelMarketSegments.Controls.Add(boldLabel, 1, row);

            row = tableLayoutPanelMarketSegments.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableLayoutPanelMarketSegments.Controls.Add(description, 1, row);

            // Pre-checks the current selection; setting Checked raises the handler above with the
            // same segment.
            if (data.SelectedMarketSegment == marketSegment)
            {
                box.Checked = true;
            }
        }

        /// <summary>
        /// A maximum width of 580 with height 0 lets auto-sized text wrap inside the 599-pixel
        /// table.
        /// </summary>
        private Label CreateLabel(string text, Padding margin)
        {
            return new Label
            {
                AutoSize = true,
                Anchor = AnchorStyles.Left,
                Text = text,
                Margin = margin,
                MaximumSize = new Size(580, 0),
                BackColor = Color.Transparent
            };
        }

        private void ControlButtonClicked(ControlButtonType controlButtonType)
        {
            UserInterfaceLog.GetLogger().Log(TraceLevel.Info, @"AccountTypeSelectionWindow clicked {0}", controlButtonType);
            switch (controlButtonType)
            {
                case ControlButtonType.OK:
                    SaveSelectedAccountType();
                    break;

                case ControlButtonType.Cancel:
                    CancelAccountTypeSelection();
                    break;
            }
        }

        private void SaveSelectedAccountType()
        {
            // If SetData throws, the error is traced and the dialog stays open with its result
            // unchanged.
            using (var trace = new Tracer())
            {
                try
                {
                    data.SetData();
                    DialogResult = DialogResult.OK;
                    Hide();
                }
                catch (Exception ex)
                {
                    trace.WriteErrorLine(ex);
                }
            }
        }
        
        private void CancelAccountTypeSelection()
        {
            // Abort marks the dialog as cancelled, and hiding ends the modal ShowDialog call.
            DialogResult = DialogResult.Abort;
            Hide();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Repeats the constructor's focus choice now that the window is shown.
            controlButtonPanel.FocussedButton = ControlButtonType.OK;
        }
    }
}
