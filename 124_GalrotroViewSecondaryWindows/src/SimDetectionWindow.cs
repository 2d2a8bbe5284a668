/*
 * Reuses the account type selection window as a SIM detection prompt. The constructor first pins
 * and aligns the market segment table, presets DialogResult to Abort and leaves Cancel as the
 * only, focused button, then sets the information icon and captions. Market segments with
 * OptionsOnly access are logged and skipped, so only other segments get rows.
 */
using System.Drawing;
using Galrotro.Resources;

namespace Galrotro.View.SecondaryWindows
{
    using System.Diagnostics;
    using Galrotro.Core.Contracts;
    using Base.Contracts;
    using Shared;

    public sealed class SimDetectionWindow : AccountTypeSelectionWindow
    {
        protected override void SetInformation()
        {
            //Sets various images and labels
            pictureBox.Image = SystemIcons.Information.ToBitmap();

            labelCaption.Text = Strings.ChangeOpcoDialogHeading;
            labelSubCaption.Text = Strings.ChooseAccountTypeLabel;
        }

        protected override void AddMarketSegmentRow(IMarketSegmentViewModel marketSegment)
        {
            // OptionsOnly segments never reach the base row builder; every other access value is
            // passed through unchanged.
            if (marketSegment.Access == MarketSegmentAccess.OptionsOnly)
            {
                UserInterfaceLog.GetLogger().Log(TraceLevel.Verbose, "SimDetectionWindow ignore OptionsOnly MS");
                return;
            }
            base.AddMarketSegmentRow(marketSegment);
        }


        //Adjust various other elements in the form
        private void AdjustElements()
        {
            DialogResult = System.Windows.Forms.DialogResult.Abort;

            //Set the size of the table layout panel
            tableLayoutPanelMarketSegments.MaximumSize = new System.Drawing.Size(545, 0);
            // Equal minimum and maximum widths of 545 fix the table's width, while a height of 0
            // leaves its height unconstrained.
            tableLayoutPanelMarketSegments.MinimumSize = new System.Drawing.Size(545, 0);

            //Align the table layout panel with the caption
            if (RightToLeft == System.Windows.Forms.RightToLeft.No)
            {
                // Only the X position is taken from the caption; Y stays as laid out.
                tableLayoutPanelMarketSegments.Location = new System.Drawing.Point(labelCaption.Location.X, tableLayoutPanelMarketSegments.Location.Y);
            }

            controlButtonPanel.ControlButtons = Shared.ControlButtonType.Cancel;
            controlButtonPanel.FocussedButton = Shared.ControlButtonType.Cancel;
        }

        public SimDetectionWindow()
        {
            // The layout adjustments run before SetInformation fills in the icon and texts.
            AdjustElements();
            SetInformation();
        }
    }
}
