/*
 * Reacts to events from core services by showing modal windows and messages, and runs the roaming
 * switch dialog on request. The constructor resolves each service through the instance provider
 * and attaches a handler to its events. Handlers either open a window at once on the raising
 * thread, or hand work to the synchronization model: Send for the SIM detection dialog, whose
 * result must be read back, and Post for plain messages. Dialog handlers that return a decision
 * write it into the passed view data as DialogOk. MainForm is passed as owner to the windows this
 * class opens directly.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.LogEngine;
using Galrotro.Resources;
using Galrotro.View.SecondaryWindows;


namespace Galrotro.Model.SecondaryWindows
{
    internal sealed class UserDialogsModel : IUserDialogsModel, IUserDialogsAdapter
    {
        /// <summary>
        /// Used by the constructor to resolve every other core service, and again in
        /// OnSimActivationRequired to fetch the diagnostics accessor on demand.
        /// </summary>
        private readonly ICoreInstanceProvider coreInstanceProvider;

        private readonly ISimSwapHandler simSwapHandler;

        /// <summary>
        /// Raises both the market segment and the SIM detection requests; the handlers answer by
        /// setting DialogOk on the data they receive.
        /// </summary>
        private readonly IAccountAndMarketSegmentRequester coreUiDecisionRequester;

        private readonly IFirstNwSearchTimeout firstNwSearchTimeout;

        /// <summary>
        /// Besides raising MultipleDevicesShouldBeDisplayed, it is handed to the roaming progress
        /// bar, which performs the switch.
        /// </summary>
        private readonly IL2MobileCore mobileCore;

        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        private readonly ISecondaryWindowsModel secondaryWindows;

        private readonly ICommonDialogsModel commonDialogs;

        /// <summary>
        /// Send is used where the caller reads the dialog's result afterwards; Post is used for
        /// messages whose outcome is never read.
        /// </summary>
        private readonly ISynchronizationLogicModel synchronization;

        /// <summary>
        /// Raised by RoamI13y only after a Success, ReplugCard or NoSuccess result.
        /// </summary>
        public event Action RestartQualalia;

        /// <summary>
        /// Form for showing Prepaid voucher box
        /// </summary>
        public void ShowPrepaidTopUp(IVoucherData voucherTopUpData)
        {
            using (var tracer = new Tracer())
            {
                var frmVoucherCode = new frmVoucherCode(voucherTopUpData);
                // Routes the form's help request to ShowPrepayTopUpHelp, which picks either a
                // voucher-specific HTML page or the general help topic.
                frmVoucherCode.ShowHelp += ShowPrepayTopUpHelp;
                var ret = frmVoucherCode.ShowDialog(this.MainForm);
                frmVoucherCode.Dispose();
                // Message is read after the dialog closes, so the trace shows whatever the voucher
                // form left in the data.
                tracer.WriteTraceLine(String.Concat("DialogResult=", ret, "; Result=", voucherTopUpData.Message));
            }
        }

        #region IUserDialogsAdapter Members

        public Form MainForm { get; set; }

        /// <summary>
        /// Shows a modal progress bar that performs the switch in the direction given by roam, then
        /// reports the result and, for the three handled outcomes, raises RestartQualalia.
        /// </summary>
        public void RoamI13y(bool roam)
        {
            using (var tracer = new Tracer(roam.ToString()))
            {
                // Starts false so that an exception or an unhandled result never triggers the
                // restart.
                bool successful = false;
                try
                {
                    String progressText;
                    progressText = Strings.ProgressBarRoamI13yText;
                    if (!roam)
                    {
                        progressText = Strings.ProgressBarNoRoamI13yText;
                    }

                    ModalProgressbar progress = new ModalProgressbar(Strings.ProgressBarRoamI13yHeader, progressText, string.Empty, 0, 50, this.mobileCore);
                    // The switch cannot be aborted from the progress bar.
                    progress.SetDisableCancel(true);
                    progress.ShowProgressbar(roam);
                    // Read only after ShowProgressbar returns; the bar is disposed right after, so
                    // the result must be copied first.
                    L2ImsiSwitchResult result = progress.RetValue;
                    progress.Dispose();
                    progress = null;

                    switch (result)
                    {
                        case L2ImsiSwitchResult.NotImplemented:
                            {
                                // Not supported: the user is told, but successful stays false, so
                                // no restart follows.
                                this.DisplayInformationMessageInGuiThread(Strings.MsgRoamI13yNotSupported, StringsResolverProxy.GetString(Strings.MobileConnectHeader));
                                break;
                            }

                        case L2ImsiSwitchResult.Success:
                            {
                                // A successful switch back from roaming shows no message yet still
                                // counts as successful.
                                if (roam)
                                {
                                    this.DisplayInformationMessageInGuiThread(Strings.MsgRoamI13ySuccess + Environment.NewLine + StringsResolverProxy.GetString(Strings.InternationalRoamingRestart), StringsResolverProxy.GetString(Strings.MobileConnectHeader));
                                }

                                successful = true;
                                break;
                            }

                        case L2ImsiSwitchResult.ReplugCard:
                            {
                                    // Shown for both directions.
                                    this.DisplayInformationMessageInGuiThread(Strings.MsgRoamI13yReplugCard + Environment.NewLine + StringsResolverProxy.GetString(Strings.InternationalRoamingRestart), StringsResolverProxy.GetString(Strings.MobileConnectHeader));

                                successful = true;
                                break;
                            }

                        case L2ImsiSwitchResult.NoSuccess:
                            {
                                if (roam)
                                {
                                    this.DisplayInformationMessageInGuiThread(Strings.MsgRoamI13yTryAgain + Environment.NewLine + StringsResolverProxy.GetString(Strings.InternationalRoamingRestart), StringsResolverProxy.GetString(Strings.MobileConnectHeader));
                                }
                                else
                                {
                                    this.DisplayInformationMessageInGuiThread(Strings.MsgNoRoamI13yTryAgain + Environment.NewLine + StringsResolverProxy.GetString(Strings.InternationalRoamingRestart), StringsResolverProxy.GetString(Strings.MobileConnectHeader));
                                }

                                // A failed attempt still counts as successful here, so the restart
                                // is raised after the retry message.
                                successful = true;
                                break;
                            }

                        // Any other result shows nothing and leaves successful false.
                        default:
                            {
                                break;
                            }
                    }
                }
                catch (Exception e)
                {
                    tracer.WriteErrorLine(e);
                }
                finally
                {
                    // Copying the event to a local first means a handler removed between the null
                    // check and the call cannot cause a null reference.
                    Action restartQualalia = this.RestartQualalia;
                    if (successful && restartQualalia != null)
                    {
                        restartQualalia();
                    }
                }
            }
        }

        /// <summary>
        /// An empty or null file name shows nothing. Failures are shown to the user through
        /// DisplayException, not only traced as in the other handlers.
        /// </summary>
        private void ShowHtmlFile(String fn, String caption, Boolean showHelpSupport)
        {
            Tracer tracer = new Tracer(fn);
            try
            {
                if (!string.IsNullOrEmpty(fn))
                {
                    this.secondaryWindows.DisplayHelpSupport(this.MainForm, showHelpSupport, fn, caption, false);
                }
            }
            catch (Exception e)
            {
                this.commonDialogs.DisplayException(e);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Runs on whichever thread raises the core event; errors are traced and not shown.
        /// </summary>
        private void OnMultipleDevicesShouldBeDisplayed(IL2MultipleDevicesArguments arguments)
        {
            using (var tracer = new Tracer())
            {
                try
                {
                    this.secondaryWindows.DisplayMultipleDevices(this.MainForm, arguments);
                }
                catch (Exception e)
                {
                    tracer.WriteErrorLine(e);
                }
            }
        }

        /// <summary>
        /// Runs on the raising thread. DialogOk becomes true only when the window closes with OK;
        /// if an exception occurs first, DialogOk keeps its previous value.
        /// </summary>
        private void ShowAccountTypeSelectionDialog(IAccountAndMarketSegmentViewData data)
        {
            using (var tracer = new Tracer("AccountTypeSelectionWindow"))
            {
                try
                {
                    AccountTypeSelectionWindow accountTypeSelectionWindow = new AccountTypeSelectionWindow();
                    accountTypeSelectionWindow.ShowSelectionWindow(data, this.MainForm);
                    data.DialogOk = accountTypeSelectionWindow.DialogResult == DialogResult.OK;
                    accountTypeSelectionWindow.Dispose();
                }
                catch (Exception e)
                {
                    tracer.WriteErrorLine(e);
                }
            }
        }

        private void SimDetectionDialogRequest(IAccountAndMarketSegmentViewData segmentViewData)
        {
            using (var theTracer = new Tracer("SimDetectionWindow"))
            {
                // sent in Gui thread need to wait for completion to receive modified segmentViewData
                SendOrPostCallback action = param =>
                    {
                        try
                        {
                            this.ShowSimDetectionDialog(segmentViewData);
                        }
                        catch (Exception e)
                        {
                            theTracer.WriteErrorLine(e);
                        }
                    };
                // Must complete before the next line, which reads the DialogOk written by
                // ShowSimDetectionDialog inside the callback.
                this.synchronization.Send(action, false);
                theTracer.WriteTraceLine("SimDetectionDialogRequest: DialogOk={0}", segmentViewData.DialogOk);
            }
        }

        /// <summary>
        /// Sets DialogOk from the window result. If showing the window throws, DialogOk is set to
        /// true, so a failure is treated as a confirmation.
        /// </summary>
        private void ShowSimDetectionDialog(IAccountAndMarketSegmentViewData data)
        {
            using (var tracer = new Tracer("SimDetectionWindow"))
            {
                try
                {
                    SimDetectionWindow simDetectionWindow = new SimDetectionWindow();
                    simDetectionWindow.ShowSelectionWindow(data, this.MainForm);
                    data.DialogOk = simDetectionWindow.DialogResult == DialogResult.OK;
                    this.MainForm.Enabled = true;
                    simDetectionWindow.Dispose();
                }
                catch (Exception e)
                {
                    tracer.WriteErrorLine(e);
                    data.DialogOk = true;
                }
            }
        }

        /// <summary>
        /// Posted to the GUI thread and not awaited; any exception from the message is discarded
        /// without a trace entry.
        /// </summary>
        private void OnNoGalrotroSim()
        {
            SendOrPostCallback action = param =>
            {
                try
                {
                    DisplayMessages.ShowInformationMessageBtnCancel(MessageID.NoGalrotroSim, true, false);
                }
                catch (Exception)
                {
                }
            };
            this.synchronization.Post(action, false);
        }

        /// <summary>
        /// Runs on the raising thread. If the core names an HTML file for SIM activation, that file
        /// is shown. Otherwise diagnostics are fetched, with Strings.NotAvailable as the argument,
        /// and passed to a modal activation form.
        /// </summary>
        private void OnSimActivationRequired()
        {
            using (var tracer = new Tracer())
            {
                try
                {
                    string elementsHtml = this.coreGuiSeparation.GuiElementsSimActivationFileName;
                    if (!string.IsNullOrEmpty(elementsHtml))
                    {
                        this.ShowHtmlFile(elementsHtml, Strings.SimActivationCaption, false);
                    }
                    else
                    {
                        var accessor = this.coreInstanceProvider.GetInstanceOf<IDiagnosticsAccessor>();
                        IL2Diagnostics diagnostics = accessor.GetDiagnostics(Strings.NotAvailable);
                        using (var frm = new frmSimActivationRequired(diagnostics))
                        {
                            frm.ShowDialog(this.MainForm);
                        }
                    }
                }
                catch (Exception e)
                {
                    tracer.WriteErrorLine(e);
                }
            }
        }

        private void OnDeviceInRestrictedState()
        {
            using (var myTracer = new Tracer())
            {
                try
                {
                    // The callback runs later on the GUI thread and writes any error to the tracer
                    // captured from the enclosing using block.
                    SendOrPostCallback action = param =>
                    {
                        try
                        {
                            DisplayMessages.ShowInformationMessage(MessageID.DeviceInRestrictedState);
                        }
                        catch (Exception e)
                        {
                            myTracer.WriteErrorLine(e);
                        }
                    };
                    // Exceptions thrown by Post itself are swallowed by the outer catch without
                    // tracing.
                    this.synchronization.Post(action, false);
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion

        /// <summary>
        /// The provider is stored first because each service below is resolved through it.
        /// coreGuiSeparation is resolved before any handler is attached, since
        /// OnSimActivationRequired reads it.
        /// </summary>
        internal UserDialogsModel(
                                    ICoreInstanceProvider coreInstanceProvider,
                                    ISecondaryWindowsModel secondaryWindows,
                                    ICommonDialogsModel commonDialogs,
                                    ISynchronizationLogicModel synchronization
                                    )
        {
            this.synchronization = synchronization;
            this.secondaryWindows = secondaryWindows;
            this.commonDialogs = commonDialogs;

            this.coreInstanceProvider = coreInstanceProvider;
            this.coreGuiSeparation = this.coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();

            this.simSwapHandler = this.coreInstanceProvider.GetInstanceOf<ISimSwapHandler>();
            this.simSwapHandler.NoGalrotroSim += this.OnNoGalrotroSim;

            this.firstNwSearchTimeout = this.coreInstanceProvider.GetInstanceOf<IFirstNwSearchTimeout>();
            this.firstNwSearchTimeout.SimActivationRequired += this.OnSimActivationRequired;
            this.firstNwSearchTimeout.DeviceInRestrictedState += this.OnDeviceInRestrictedState;

            this.mobileCore = this.coreInstanceProvider.GetInstanceOf<IL2MobileCore>();
            this.mobileCore.MultipleDevicesShouldBeDisplayed += this.OnMultipleDevicesShouldBeDisplayed;

            this.coreUiDecisionRequester = this.coreInstanceProvider.GetInstanceOf<IAccountAndMarketSegmentRequester>();
            this.coreUiDecisionRequester.MarketSegmentDialogRequest += this.ShowAccountTypeSelectionDialog;
            this.coreUiDecisionRequester.SimDetectionDialogRequest += this.SimDetectionDialogRequest;
        }

        /// <summary>
        /// Without a voucher help file, the general help file opens at the prepay topic, anchored
        /// to the voucher form. Otherwise the HTML page opens with a title built from the voucher
        /// data.
        /// </summary>
        private void ShowPrepayTopUpHelp(Form sender, IVoucherData data)
        {
            Control ctl = sender;
            string helpFileName = data.PrepayTopupHelpFileName;
            if (string.IsNullOrEmpty(helpFileName))
            {
                commonDialogs.DisplayHelp(ctl, coreGuiSeparation.EnvironmentLanguagesHelpfileMobileConnect, QualaliaHelpTopics.ViewPrepay);
            }
            else
            {
                // An empty Title uses Strings.VoucherCodeTitle. Otherwise the help label is
                // appended with its ampersand replaced by a space; if StringHelp were "&Help" and
                // Title "Top up", the title would read "Top up Help".
                string title = string.IsNullOrEmpty(data.Title)
                    ? Strings.VoucherCodeTitle
                    : data.Title + Strings.StringHelp.Replace("&", " ");
                this.ShowHtmlFile(helpFileName, title, false);
            }
        }

        /// <summary>
        /// Builds an information message with a single OK button, not kept on top, and passes it to
        /// the common dialogs model; this method does no thread handling itself.
        /// </summary>
        private void DisplayInformationMessageInGuiThread(string message, string title)
        {
            DisplayMessageArguments messageEventArgs = new DisplayMessageArguments(MessageType.OptionButtonsNoForm);
            messageEventArgs.MessageBoxCaption = title;
            messageEventArgs.MessageBoxText = message;
            messageEventArgs.Icon = MessageBoxIcon.Information;
            messageEventArgs.TopMost = false;
            messageEventArgs.OptionButton1Text = Strings.ButtonOK;

            this.commonDialogs.DisplayMessage(messageEventArgs);
        }
    }
}
