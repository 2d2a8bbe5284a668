/*
 * Entry point of the data bundle plugin, driven by Execute with the trigger in Parameter and the
 * payload in param. An SMS trigger shows the received text and can start a purchase, and a
 * network-attach trigger requests the account type. Any other call starts the purchase flow chosen
 * by the current PLMN. When the payment type is not yet known, the purchase goes to a background
 * thread that polls ReadPaymentType once a second and then calls GetDataBundleFromSa itself;
 * timerActive, shared by Execute and that thread, keeps a second poll from starting. The 62002
 * PLMN instead fetches a bundle menu over USSD and fills a frmDataBundleGhana dialog with it.
 */
using System;
using System.Linq;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Platform;
using Microsoft.Win32;
using Galrotro.Data;
using Galrotro.DataAccessor;
using AccountType = Galrotro.Base.Contracts.AccountType;

namespace Galrotro.Plugin.UssdDataBundle
{
    public class Plugin : IL0Plugin
    {
        #region Members
        /// <summary>
        /// Prefixes of Parameter that select the SMS and network-attach branches of Execute; both
        /// are compared ordinally.
        /// </summary>
        private static String Sms_Arrived = "SmsArrived:";
        private static String On_NetworkAttach = "OnNetworkAttach:";
        private string plmn = String.Empty;
        private bool timerActive;
        /// <summary>
        /// Number of one-second polls Run makes before it falls back to Postpaid, so a purchase
        /// waits at most about 140 seconds for the account type.
        /// </summary>
        private Int32 timeout = 140;

        /// <summary>
        /// Set when Execute receives the param "xml"; nothing in this class sets it back to false,
        /// so it stays set for later calls.
        /// </summary>
        private bool getFromXml;
        private Simulation simulation;
        private PaymentType currentPaymentType;
        /// <summary>
        /// Prefix of the messages shown when the USSD menu could not be fetched; the reason follows
        /// on a new line.
        /// </summary>
        private const string TRYLATER = "This service is temporarily not available. Please try again in a few minutes.\r\nSupport information:";

        /// <summary>
        /// Name of the element looked up in ErrorConfigration.xml and passed on to the dialogs as
        /// ElementName.
        /// </summary>
        string elementName = "UssdDataBundleSa";
        const string ussdConfigFileName = "ErrorConfigration.xml";

        private bool specialErrorHandlingRequired = false;
        string ussdConfigFile = string.Empty;
        #endregion

        #region Properties

        public AccountType CurrentAccount { get; set; }
        #endregion


        #region ILController Methods

        public Plugin()
        {
        }

        /// <summary>
        /// Dispose(bool) has nothing to release; GC.SuppressFinalize stops the finalizer from
        /// running after an explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~Plugin()
        {
            Dispose(false);
        }

        protected void Dispose(Boolean disposing)
        {
        }

        public void Initialize()
        {
        }

        public string Name
        {
            get { return "DataBundle"; }
        }

        public string Parameter { get; set; }

        /// <summary>
        /// Returns null when the flow has finished or has been handed to the polling thread. When
        /// any step fails, it returns the caught exception instead of throwing it. The
        /// error-handling file is looked up again on every call, so a file added or removed between
        /// calls takes effect on the next one.
        /// </summary>
        public object Execute(Object param)
        {
            CommonDataBundle dlg = null;
            this.plmn = String.Empty;
            string myMsg = string.Empty;
            Tracer myTracer = new Tracer(param);
            myTracer.WriteTraceLine("*DaBdlU* Parameter={0} Param={1}", Parameter, param);
            string file;
            //Check for xml file
            if( ErrorHandling.IsErrorHandlingConfigured(ussdConfigFileName,elementName,out file))
            {
                specialErrorHandlingRequired = true;
                ussdConfigFile = file;
            }
            else
            {
                specialErrorHandlingRequired = false;
                ussdConfigFile = string.Empty;
            }

            myTracer.WriteTraceLine("*DaBdlU* IsErrorHAndlingConfigured= " + specialErrorHandlingRequired + "ussdConfigFile=" +file);

            try
            {
                // The singleton is created with Name on first use. When test data exists in the
                // registry, it is reread on each call, and its plmn replaces the PLMN read from
                // VF_PLMN.
                this.simulation = Simulation.GetInstance(Name);
                if (this.simulation.Enabled)
                {
                    this.simulation.ReadTestData();
                    this.plmn = this.simulation.Plmn;
                }
                else
                {
                    this.plmn = simulation.CurrentPlmn;
                }

                //Msg from SMS
                string st = Parameter;

                // SMS trigger: param must be an SMS, otherwise the cast throws
                // InvalidCastException and Execute returns it. The dialog shows the SMS text, and
                // only OK goes on to the purchase.
                if (st.StartsWith(Sms_Arrived, StringComparison.Ordinal))
                {
                    //read sms due to possible change of account
                    SMS sms = (SMS)param;
                    frmBuyBundle dlgBundle = new frmBuyBundle();
                    String myMessage = sms.Message;
                    myTracer.WriteTraceLine("*DaBdlU* SMS received: message to show= " + myMessage);
                    dlgBundle.messageText = myMessage;
                    DialogResult myBundleResult = dlgBundle.ShowDialog();
                    dlgBundle.Close();
                    dlgBundle = null;
                    if (myBundleResult == DialogResult.OK)
                    {
                        myTracer.WriteTraceLine("*DaBdlU* BuyDataAddOn selected");
                        GetSelectionSa dlg2 = new GetSelectionSa();
                        // Parameter is expected as "SmsArrived:<codes>:<message>":
                        // "SmsArrived:A|B|C:text" gives Number "A|B|C" and Message "text", and
                        // SetUssdNumber then splits the codes.
                        ExtractNumberAndSuffixFromPluginParam(myTracer, dlg2, st);
                        dlg2.SetUssdNumber();
                        dlg2.UssdErrorConfigFile = ussdConfigFile;
                        dlg2.SpecialErrrorHandlingRequired = specialErrorHandlingRequired;
                        dlg2.ElementName = elementName;

                        dlg2.Simu = this.simulation;
                        dlg2.Plugin = this;
                        // The account type decides the next step. Waiting means an account request
                        // is already running, so only the poll is started. Unknown sends a new
                        // request to PaymentNumber before polling. A known type buys at once
                        // unless a poll is already running, which will buy when it ends.
                        currentPaymentType = dlg2.ReadPaymentType();

                        if (currentPaymentType == PaymentType.Waiting)
                        {
                            myTracer.WriteTraceLine("*DaBdlU* Payment Request already active");
                            InitTimout(dlg2);
                        }
                        else if (currentPaymentType == PaymentType.Unknown)
                        {
                            GetAccount getAccount = new GetAccount();
                            getAccount.Simu = this.simulation;
                            getAccount.RequestAccount(myTracer, dlg2.PaymentNumber);
                            myTracer.WriteTraceLine("*DaBdlU* PaymentType still unknown");
                            InitTimout(dlg2);
                        }
                        else if (!timerActive)
                        {
                            myTracer.WriteTraceLine("*DaBdlU* Call GetDataBundleFromSa after Notification SMS");
                            dlg2.GetDataBundleFromSa(this.currentPaymentType);
                        }
                        else
                        {
                            myTracer.WriteTraceLine("*DaBdlU* timer active");

                        }
                    }
                }
                //Automatic Request for account type information
                else if (st.StartsWith(On_NetworkAttach, StringComparison.Ordinal))
                {
                    GetAccount getAccount = new GetAccount();

                    currentPaymentType = getAccount.ReadPaymentType();
                    if (currentPaymentType == PaymentType.Waiting)
                    {
                        myTracer.WriteTraceLine("*DaBdlU* Payment Request already active");
                        return null;
                    }
                    getAccount.Simu = this.simulation;
                    getAccount.RequestAccount(myTracer, st.Substring(On_NetworkAttach.Length));
                }
                else
                {
                    string myPhone;

                    // Button press: the payload is param, either "xml" or "<codes>:<message>".
                    // Parameter is cleared after its value was copied into st.
                    Parameter = null;
                    String tmp = param.ToString();
                    if (tmp == "xml")
                    {
                        // With "xml" no codes are given, so in the 65501 branch SetUssdNumber sees
                        // one empty token and throws; getFromXml itself is read only by
                        // GetDataBundledFromGhana.
                        myPhone = String.Empty;
                        getFromXml = true;
                    }
                    else
                    {
                        myPhone = tmp;
                        // Splits at the first ':', so "A|B|C:hello:x" gives myPhone "A|B|C" and
                        // myMsg "hello:x". Without a ':' the whole text is myPhone and myMsg stays
                        // empty.
                        int pos = tmp.IndexOf(':');
                        if (pos >= 0)
                        {
                            myPhone = tmp.Substring(0, pos);
                            myMsg = tmp.Substring(pos + 1, tmp.Length - pos - 1);
                        }
                    }
                    switch (plmn)
                    {
                        // Same decision as in the SMS branch, but the codes come from param.
                        // SetUssdNumber runs before the other settings, so malformed codes stop
                        // the flow before any request is sent.
                        case "65501":
                            myTracer.WriteTraceLine("*DaBdlU* BuyDataAddOn selected: Phone=" + myPhone + ";Msg=" + myMsg + ";ReadFromXML=" + getFromXml + ";Plmn=" + plmn);
                            GetSelectionSa dlg2 = new GetSelectionSa();
                            dlg2.UssdErrorConfigFile = ussdConfigFile;
                            dlg2.SpecialErrrorHandlingRequired = specialErrorHandlingRequired;
                            dlg2.ElementName = elementName;
                                
                            dlg2.Number = myPhone;
                            dlg2.SetUssdNumber();
                            dlg2.Simu = this.simulation;
                            dlg2.Plugin = this;
                            dlg2.Message = myMsg;
                            currentPaymentType = dlg2.ReadPaymentType();

                            if (currentPaymentType == PaymentType.Waiting)
                            {
                                myTracer.WriteTraceLine("*DaBdlU* Payment Request already active");
                                InitTimout(dlg2);
                            }
                            else if (currentPaymentType == PaymentType.Unknown)
                            {
                                myTracer.WriteTraceLine("*DaBdlU* PaymentType still unknown");
                                GetAccount getAccount = new GetAccount();
                                getAccount.Simu = this.simulation;
                                getAccount.RequestAccount(myTracer, dlg2.PaymentNumber);
                                InitTimout(dlg2);
                            }
                            else
                            {
                                // A poll that is already running will call GetDataBundleFromSa
                                // when it ends, so no second purchase is started here.
                                if (!timerActive)
                                {
                                    myTracer.WriteTraceLine("*DaBdlU* Call GetDataBundleFromSa after Button Click");
                                    dlg2.GetDataBundleFromSa(currentPaymentType);
                                }
                                myTracer.WriteTraceLine("*DaBdlU* timer active");
                            }
                            break;

                        case "62002":
                            // A null dialog means the menu could not be fetched or was rejected,
                            // and any message has already been shown.
                            dlg = GetDataBundledFromGhana(myTracer, myPhone);
                            if (dlg == null)
                            {
                                return null;
                            }
                            dlg.Plugin = this;
                            dlg.Number = myPhone;
                            dlg.Message = myMsg;
                            dlg.Simu = this.simulation;
                            // ShowDialog is modal, so Execute returns only after the dialog is
                            // closed.
                            dlg.ShowDialog();
                            dlg.Close();
                            dlg = null;
                            break;

                        // Any other PLMN, including an empty or null one when VF_PLMN could not be
                        // read, is only logged.
                        default:
                            myTracer.WriteErrorLine("*DaBdlU* PLMN " + this.plmn + " not definded!");
                            return null;
                    }
                }
                return null;
            }
            catch (Exception exc)
            {
                myTracer.WriteErrorLine(exc);
                return exc;
            }
            finally
            {
                if (dlg != null)
                {
                    dlg = null;
                }
                myTracer.Dispose();
            }
        }

        /// <summary>
        /// Starts at most one polling thread: while timerActive is set, further calls return at
        /// once. The thread is a background thread, so it does not keep the process alive, and it
        /// copies the caller's cultures so texts and formats match the calling thread. Run casts
        /// selection to GetSelectionSa, which is what every caller here passes.
        /// </summary>
        private void InitTimout(CommonDataBundle selection)
        {
            if (timerActive)
            {
                return;
            }
            timerActive = true;
            if (timeout > 0)
            {
                Thread myThread = new Thread(Run)
                {
                    Name = "WaitUssdR",
                    IsBackground = true,
                    CurrentCulture = Thread.CurrentThread.CurrentCulture,
                    CurrentUICulture = Thread.CurrentThread.CurrentUICulture
                };
                myThread.Start(selection);
            }
        }

        /// <summary>
        /// Polls ReadPaymentType once a second for up to timeout (140) rounds, leaving as soon as
        /// the type is no longer Waiting, then reads it once more. Unknown or still Waiting falls
        /// back to Postpaid, so a purchase is attempted even without an answer; with no answer
        /// within 140 seconds, it buys as Postpaid. timerActive is cleared in finally, so a failed
        /// purchase does not block later polls.
        /// </summary>
        private void Run(object obj)
        {
            GetSelectionSa dlg = (GetSelectionSa)obj;
            Tracer myTracer = new Tracer();
            try
            {
                for (Int32 timeCounter = 0; timeCounter < timeout; timeCounter++)
                {
                    currentPaymentType = dlg.ReadPaymentType();
                    if (currentPaymentType != PaymentType.Waiting)
                    {
                        break;
                    }
                    Thread.Sleep(1000);
                }
                currentPaymentType = dlg.ReadPaymentType();
                if (currentPaymentType == PaymentType.Unknown || currentPaymentType == PaymentType.Waiting)
                {
                    currentPaymentType = PaymentType.Postpaid;
                    myTracer.WriteTraceLine("*DaBdlU* Paymenttype set to" + dlg.CurrentPaymentType);
                }
                myTracer.WriteTraceLine("*DaBdlU* Call GetDataBundleFromSa from Run method (Timer)");
                dlg.GetDataBundleFromSa(currentPaymentType);
                timerActive = false;
            }
            catch (Exception exc)
            {
                myTracer.WriteErrorLine("*DaBdlU* Run: " + exc);
            }
            finally
            {
                timerActive = false;
                myTracer.Dispose();
            }
        }

        #endregion

        #region Ghana Processing

        /// <summary>
        /// Fetches the bundle menu over USSD and copies it into the option controls of a new
        /// frmDataBundleGhana. Returns null when no dialog should be shown. In XML mode no USSD is
        /// sent, and only ReadFromXml is set on the dialog.
        /// </summary>
        private CommonDataBundle GetDataBundledFromGhana(Tracer tracer, string ussdNumber)
        {
            const char carriageReturn = '\r';
            const char newLine = '\n';

            UssdResultCode ussdResultCode = UssdResultCode.UserCancelled;
            Int32 optionNumber = 1;
            const Int32 lastOption = 9;
            frmDataBundleGhana dlg = null;

            // Sample menu used as the simulated reply. When simulation is enabled, SendReceiveUssd
            // returns it with ussdNumber appended; otherwise it is ignored.
            String receivedMessage = "1. Browser,GHc30,1.5GB\r2. Streamer,GHc45,2.5GB\r3. Downloader,GHc80,5GB\r4. Streamer Lite,GHc15,750MB\r5. Browser Lite,GHc10,400MB\r6. Browser Daily,GHc1,30MB\r7. Streamer Daily,GHc3,100M";
            this.simulation.Response1 = receivedMessage;

            if (getFromXml)
            {
                //By Reading from XML
                dlg = new frmDataBundleGhana();
                dlg.ReadFromXml = true;
            }
            else
            {
                // Waits up to 120 seconds for the real reply; with simulation on, Simulation cuts
                // this to 3.
                receivedMessage = this.simulation.SendReceiveUssd(ussdNumber, 120, this.simulation.Response1, out ussdResultCode);
                switch (ussdResultCode)
                {
                    case UssdResultCode.Success:
                    case UssdResultCode.UssdSentSuccessful:
                        LogSeperator(tracer,receivedMessage);
                        // A reply starting with "invalid selection", in any letter case, counts as
                        // rejected: the try-later text is shown and null is returned.
                        if (!receivedMessage.StartsWith("invalid selection", StringComparison.OrdinalIgnoreCase))
                        {
                            dlg = new frmDataBundleGhana();
                            tracer.WriteTraceLine("*DaBdlU* Received: " + receivedMessage + "; Len=" + receivedMessage.Length);
                            // Each non-empty line is one option, whether lines end in \r, \n or
                            // \r\n. Between 1 and lastOption (9) lines are accepted.
                            string[] order = receivedMessage.Split(new char[] { carriageReturn, newLine }, StringSplitOptions.RemoveEmptyEntries);
                            tracer.WriteTraceLine("*DaBdlU* Number of pairs=" + order.Length);

                            if (order.Length < 1 || order.Length > lastOption)
                            {
                                throw new ApplicationException("Wrong USSD message: '" + receivedMessage + "' Length=" + order.Length);
                            }

                            // Line i goes to the control named "opt" + i, found anywhere in the
                            // form's control tree. Its text before the first space, without
                            // trailing dots, becomes the Tag and the rest the Text: "3.
                            // Downloader,GHc80,5GB" gives Tag "3" and Text "Downloader,GHc80,5GB".
                            // A matched line that has no space, or starts with one, throws. A line
                            // with no matching control is skipped.
                            foreach (string element in order)
                            {
                                String myName = "opt" + optionNumber.ToString();
                                foreach (Control ctrl in Simulation.GetChildControls(dlg))
                                {
                                    if (ctrl.Name == myName)
                                    {
                                        tracer.WriteTraceLine("*DaBdlU*" + optionNumber.ToString() + ": " + element);
                                        int pos = element.IndexOf(' ');
                                        if (pos > 0)
                                        {
                                            ctrl.Text = element.Substring(pos + 1);
                                            string n = element.Substring(0, pos);
                                            n = n.TrimEnd(new char[] { '.' });
                                            ctrl.Tag = n;
                                            break;
                                        }
                                        else
                                        {
                                            throw new ApplicationException("Wrong USSD message: " + element);
                                        }
                                    }
                                }
                                optionNumber++;
                            }
                            string invisible = "Invisible: ";
                            // Any opt control whose Tag is still null is hidden, so with a
                            // seven-line menu the controls for higher numbers stay out of view.
                            foreach (Control ctrl in Simulation.GetChildControls(dlg))
                            {
                                if (ctrl.Name.StartsWith("opt", StringComparison.Ordinal))
                                {
                                    if (ctrl.Tag == null)
                                    {
                                        invisible = invisible + ctrl.Name + " ";
                                        ctrl.Visible = false;
                                    }
                                }
                            }
                            tracer.WriteTraceLine("*DaBdlU*" + invisible);
                        }
                        else
                        {
                            DisplayInformationMessage(TRYLATER + Environment.NewLine + "Incorrect message received");
                        }

                        break;
                    // These codes show the try-later text with the code name and return null; any
                    // other code shows nothing and also returns null.
                    case UssdResultCode.HappyFlowOutOfSequence:
                    case UssdResultCode.UnkownOrNullError:
                    case UssdResultCode.NetworkIssue:
                    case UssdResultCode.InvalidNumber:
                    case UssdResultCode.SendingFailed:
                    case UssdResultCode.UrlHostNotFound:
                    case UssdResultCode.PluginTimeOut:
                        DisplayInformationMessage(TRYLATER + Environment.NewLine + ussdResultCode.ToString());
                        break;
                }
            }

            return dlg;
        }

        private void DisplayInformationMessage(string message)
        {
            DisplayMessages.DisplayInformationMessage(message);
        }

        /// <summary>
        /// Traces which line-break forms the reply contains, then a hex dump of every character
        /// with no separators: "1.\r" is written as "312ED". Errors are logged and not thrown, so
        /// this logging cannot stop the purchase.
        /// </summary>
        internal static void LogSeperator(Tracer tracer, string message)
        {
            try
            {
                bool linebreaks = message.Contains("\n");
                bool carriagereturns = message.Contains("\r");
                bool carriagereturnsLinebreaks = message.Contains("\r\n");
                bool newLines = message.Contains(Environment.NewLine);
                tracer.WriteTraceLine("*DaBdlU* linebreaks={0} carriagereturns={1} carriagereturnsLinebreaks={2} newLines={3}",
                                                linebreaks,
                                                carriagereturns,
                                                carriagereturnsLinebreaks,
                                                newLines);
                char[] spearator = message.ToCharArray();
                string dumpLine = string.Empty;
                foreach (char b in spearator)
                {
                    int value = Convert.ToInt32(b);
                    dumpLine += string.Format("{0}", value.ToString("X"));
                }
                tracer.WriteTraceLine(dumpLine);
            }
            catch (Exception ex)
            {
                tracer.WriteErrorLine("*DaBdlU* LogSeperator: " + ex.ToString());
            }
        }

        #endregion

        #region Helper Methods
        /// <summary>
        /// Splits at ':' and uses the second and third parts, so text after a third ':' is dropped:
        /// "SmsArrived:A|B|C:x:y" gives Message "x". With fewer parts the exception is only logged,
        /// and Number and Message stay unset, so the following SetUssdNumber call decides what
        /// happens.
        /// </summary>
        private void ExtractNumberAndSuffixFromPluginParam(Tracer myTracer, CommonDataBundle dlg, string pluginParam)
        {
            try
            {
                string[] tokens = pluginParam.Split(':');
                String myPhone = tokens[1];
                String myMsg = tokens[2];
                myTracer.WriteTraceLine("*DaBdlU* Phone=" + myPhone + ";Msg=" + myMsg);

                dlg.Number = myPhone;
                dlg.Message = myMsg;
            }
            catch (Exception exc)
            {
                myTracer.WriteErrorLine("*DaBdlU* ExtractNumberFromPluginParam: " + exc.ToString());
            }
        }
        #endregion
    }
}
