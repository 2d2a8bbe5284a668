using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;
using Galrotro.Resources;

namespace Galrotro.Model.SecondaryWindows
{
    /// <summary>
    /// Shown when the first network search ends with the SIM still to be activated and the operator
    /// profile names no activation page: the SIM and device data the core reports, for the call to
    /// the operator.
    /// </summary>
    internal sealed class frmSimActivationRequired : DialogFormBase
    {
        internal frmSimActivationRequired(IL2Diagnostics diagnostics)
        {
            Text = Strings.SimActivationCaption;
            Icon = Images.MISALIA_app_icon;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 200);

            var list = new ListView { View = System.Windows.Forms.View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.None, Location = new Point(12, 12), Size = new Size(336, 140) };
            list.Columns.Add(string.Empty, 110);
            list.Columns.Add(string.Empty, 220);
            string[,] rows = { { "SIM ID", diagnostics.SimID }, { "IMSI", diagnostics.IMSI }, { Strings.OwnNumberTitle, diagnostics.OwnNumber }, { "IMEI", diagnostics.IMEI }, { Strings.StringApn, diagnostics.Apn } };
            for (int i = 0; i < rows.GetLength(0); i++)
            {
                list.Items.Add(new ListViewItem(new[] { rows[i, 0], rows[i, 1] }));
            }
            Controls.Add(list);

            btnOK.Top = 165;
            btnOK.DialogResult = DialogResult.OK;
            AcceptButton = CancelButton = btnOK;
            btnCancel.Visible = false;
            ConfigureButtons(new List<Button> { btnOK });
        }
    }
}
