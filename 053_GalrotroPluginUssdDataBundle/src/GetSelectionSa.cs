/*
 * Fetches the list of data bundle offers over USSD and lets the user pick one in a
 * frmSelectOptionZA dialog. GetDataBundleFromSa records the payment type and chooses the postpaid
 * or prepaid number. SendCommand sends that number through SendReceive, which leaves the reply in
 * viaUssd, and AnalyzeUssdMessage then parses the reply into the dialog's opt controls. On a bad
 * result code or an unparseable reply the error is shown or passed to special error handling and
 * DialogResult becomes Abort; otherwise the dialog is configured, shown modally, and DialogResult
 * becomes OK. The fields isMessageInvalid and extendedErrorText carry error state between these
 * steps.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.Plugin.UssdDataBundle
{
    public class GetSelectionSa : CommonDataBundle
    {
        /// <summary>
        /// Upper limit on offers in one reply; a reply with more pairs than this is rejected as a
        /// whole.
        /// </summary>
        private const int MaxDataBundles = 9;
        private string viaUssd = string.Empty;
        private frmSelectOptionZA dlg;
        private const string header = "DataBundle:";
        private bool isMessageInvalid;
        private string extendedErrorText = string.Empty;
        private System.ComponentModel.IContainer components;

        public void GetDataBundleFromSa(PaymentType currentPaymentType)
        {
            CurrentPaymentType = currentPaymentType;
            if (CurrentPaymentType == PaymentType.Postpaid)
            {
                SendCommand(PostpaidNumber);
            }
            else
            {
                SendCommand(PrepaidNumber);
            }
        }

        private void SendCommand(string ussdNumber)
        {
            UssdResultCode rc;
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    tracer.WriteTraceLine("*DaBdlU* PaymentType=" + CurrentPaymentType + ";Number=" + Number + ";message=" + Message);
                    rc = SendReceive(tracer, ussdNumber, Timeout);
                    // UnexpectedUssd is tolerated. Any other non-Ok code marks the message
                    // invalid, but parsing still runs, and the dialog is only skipped after the
                    // check below.
                    if (rc != UssdResultCode.Ok && rc != UssdResultCode.UnexpectedUssd)
                    {
                        isMessageInvalid = true;
                        extendedErrorText = Environment.NewLine + "Result=" + rc.ToString();
                        tracer.WriteTraceLine("*DaBdlU* Invalid Response: UssdResultCode = " + rc.ToString());
                    }
                    dlg = new frmSelectOptionZA();
                    // AnalyzeUssdMessage runs first and overwrites extendedErrorText when it
                    // fails, so the result-code text reaches the user only when parsing succeeded
                    // but rc was bad.
                    if (!AnalyzeUssdMessage(tracer, viaUssd, dlg) || isMessageInvalid)
                    {
                        if (SpecialErrrorHandlingRequired)
                        {
                            ErrorHandling.StartSpecialErrorHandling(UssdErrorConfigFile, ElementName, string.Empty);
                        }
                        else
                        {
                            MessageBox.Show(ErrorMessage + extendedErrorText, Title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        if (dlg != null)
                        {
                            dlg = null;
                        }
                        DialogResult = DialogResult.Abort;
                        // Cleared so the next call does not start with a leftover failure.
                        isMessageInvalid = false;
                        return;
                    }
                    dlg.Plugin = Plugin;
                    dlg.Simu = Simu;
                    // Drops the last character of the number and appends '*' and Message; for a
                    // number "*123#" and Message "5" this gives "*123*5".
                    dlg.SendPattern = ussdNumber.Substring(0, ussdNumber.Length - 1) + '*' + Message;
                    dlg.SpecialErrrorHandlingRequired = SpecialErrrorHandlingRequired;
                    dlg.ElementName = ElementName;
                    dlg.UssdErrorConfigFile = UssdErrorConfigFile;
                    // Blocks until the user closes the selection dialog; the settings copied above
                    // let the dialog send its own request and handle its own errors.
                    dlg.ShowDialog(this);
                    dlg.Close();
                    dlg = null;
                    DialogResult = DialogResult.OK;
                }
                catch (Exception exp)
                {
                    tracer.WriteErrorLine(exp);
                    // Also reached for the ApplicationException thrown on a malformed pair;
                    // DialogResult is not changed on this path.
                    MessageBox.Show(ErrorMessage + Environment.NewLine + exp.Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                finally
                {
                    // Runs on every path, including the early return after an error.
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        private UssdResultCode SendReceive(Tracer tracer, string sendTo, int timeout)
        {
            UssdResultCode rc = UssdResultCode.UssdError;
            // The out argument must be assigned by the call, so the UssdError initial value is
            // replaced whenever the call returns normally.
            viaUssd = Simu.SendReceiveUssd(sendTo, timeout, Simu.Response1, out rc);
            tracer.WriteTraceLine("*DaBdlU* Received: " + viaUssd + "; Len=" + viaUssd.Length.ToString(CultureInfo.InvariantCulture) + "; RC=" + rc.ToString());
            return rc;
        }

        private bool AnalyzeUssdMessage(Tracer tracer, string message, frmSelectOptionZA dlg)
        {
            char[] separators = { '/' };
            char[] separator = { ':' };
            int optionNumber = 1;
            // The reply must start with exactly "DataBundle:". The rest is a '/'-separated list of
            // entries, each split on ':' into two parts.
            if (!message.StartsWith(header, StringComparison.Ordinal))
            {
                tracer.WriteTraceLine("*DaBdlU* Invalid Response: Header Data Bundle is missing");
                extendedErrorText = Environment.NewLine + "Received USSD message = '" + message + "' No header!";
                return false;
            }
            message = message.Substring(header.Length);
            // Empty entries are dropped, so "DataBundle:A:1//B:2/" yields two pairs, and
            // "DataBundle:" alone yields none and fails the range check.
            string[] temp = message.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            tracer.WriteTraceLine("*DaBdlU* Number of pairs=" + temp.Length.ToString(CultureInfo.InvariantCulture));
            if (temp.Length < 1 || temp.Length > MaxDataBundles)
            {
                tracer.WriteTraceLine("*DaBdlU* Invalid Response: NumberOfLines = " + temp.Length);
                extendedErrorText = Environment.NewLine + "Received USSD message = '" + message + "' Length=" + temp.Length;
                return false;
            }
            foreach (string s in temp)
            {
                // The nth pair goes into the child control named optn. If no such control exists,
                // the pair is skipped but the counter still advances.
                string optionText = "opt" + optionNumber.ToString(CultureInfo.InvariantCulture);
                foreach (Control ctrl in Simulation.GetChildControls(dlg))
                {
                    if (ctrl.Name == optionText)
                    {
                        tracer.WriteTraceLine("*DaBdlU* " + optionNumber.ToString(CultureInfo.InvariantCulture) + ": " + s);
                        string[] subStrings = s.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                        // A pair has to split into exactly two non-empty parts; "A" or "A:B:C"
                        // throws, and SendCommand catches and shows it. A prepaid flow hides this
                        // form first.
                        if (subStrings.Length!= 2)
                        {
                            if (CurrentPaymentType == PaymentType.Prepaid)
                            {
                                Hide();
                            }
                            throw new ApplicationException("Received USSD message: '" + s);
                        }
                        // The first part is padded to 9 characters so the second part lines up.
                        // The Tag marks the control as filled for the hiding loop below.
                        ctrl.Text = subStrings[0].PadRight(9) + subStrings[1];
                        ctrl.Tag = optionNumber.ToString(CultureInfo.InvariantCulture);
                        break;
                    }
                }
                optionNumber++;
            }
            string invisible = "Invisible: ";
            // Any opt control still without a Tag received no pair and is hidden.
            foreach (Control ctrl in Simulation.GetChildControls(dlg))
            {
                if (ctrl.Name.StartsWith("opt", StringComparison.Ordinal) && ctrl.Tag == null)
                {
                    invisible = invisible + ctrl.Name + " ";
                    ctrl.Visible = false;
                }
            }
            tracer.WriteTraceLine("*DaBdlU* " + invisible);
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "GetSelectionSa";
        }

        #endregion
    }
}
