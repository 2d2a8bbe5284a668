/*
 * Sends a USSD command through the connection service on a background thread and reports the
 * outcome through shared static state. The reply text goes into frmVoucherCode.ResultString and
 * the verdict into the voucher profile's State. The constructor starts the thread at once, so
 * callers follow progress by watching State rather than a return value. A timeout maps to
 * TimedOut; any other failure maps to Rejected. A separate routine waits on the same State and
 * writes scripted results without calling the service.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.CommonDialogs;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Model.Connection;
using Galrotro.Platform;
using QUALALIA.Common;

namespace QUALALIA.ApplicationHost.Impl.SecondaryWindows
{
    internal class Ussd
    {
        protected static readonly Logger logger = Logger.GetLogger(CommonStrings.GuiLoggerName, CommonStrings.GuiLoggerId);
        private readonly IConnectionServices remotingServer;
        private readonly Thread currentThread;
        private readonly String cmd;

        /// <summary>
        /// If creating or starting the thread throws, the exception is only logged, and State stays
        /// unchanged.
        /// </summary>
        internal Ussd(String cmd, IConnectionServices remotingServer)
        {
            this.remotingServer = remotingServer;
            try
            {
                this.cmd = cmd;
                currentThread = new Thread(Run);
                currentThread.Name = "ussd";
                currentThread.IsBackground = true;
                currentThread.Start();
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "Ussd-CTOR");
            }
        }

        private void Run()
        {
            using (Tracer myTracer = new Tracer())
            {
                try
                {
                    // Clearing the result first keeps a reader from seeing a previous reply while
                    // the call is pending.
                    frmVoucherCode.ResultString = String.Empty;
                    frmVoucherCode.ResultString = remotingServer.SendReceiveUssd(USSD.ATCmd, cmd, OpcoSettings.Profile.Voucher.Timeout);
                    // CheckResult on the reply text decides between Accepted and Rejected.
                    OpcoSettings.Profile.Voucher.State = OpcoSettings.Profile.Voucher.CheckResult(frmVoucherCode.ResultString) ? TwoWayState.Accepted : TwoWayState.Rejected;

                }
                catch (TimeoutException ex)
                {
                    myTracer.WriteErrorLine(ex.Message);
                    OpcoSettings.Profile.Voucher.State = TwoWayState.TimedOut;
                }
                catch (InvalidOperationException ex)
                {
                    myTracer.WriteErrorLine(ex.Message);
                    OpcoSettings.Profile.Voucher.State = TwoWayState.Rejected;
                }
                catch (Exception ex)
                {
                    myTracer.WriteErrorLine(ex);
                    OpcoSettings.Profile.Voucher.State = TwoWayState.Rejected;
                }
            }
        }

        /// <summary>
        /// Polls once per second for up to Timeout seconds. It returns true when cancellation is
        /// seen or the third scripted case sets TimedOut, and false after the first two scripted
        /// cases or when the loop runs out. For example, a cmd containing the first marker breaks
        /// at i == 4, about five seconds in.
        /// </summary>
        private Boolean SIMULATION(Tracer myTracer)
        {
            for (int i = 0; i < OpcoSettings.Profile.Voucher.Timeout; i++)
            {
                Thread.Sleep(1000);

                // Cancellation is checked before the scripted cases on every pass, so a cancel
                // takes priority over them.
                if (OpcoSettings.Profile.Voucher.State == TwoWayState.Cancelled)
                {
                    myTracer.WriteTraceLine("Cancelled!");
                    return true;
                }
                // The first two cases only set ResultString and log the current State without
                // changing it.
                if (cmd.Contains("1111111111") && i == 4)
                {
                    frmVoucherCode.ResultString = "Result-Of Ussd: OK " + DateTime.Now;
                    myTracer.WriteTraceLine("Ussd RcCode=" + OpcoSettings.Profile.Voucher.State + ": " + frmVoucherCode.ResultString);
                    break;
                }
                if (cmd.Contains("2222222222") && i == 6)
                {
                    frmVoucherCode.ResultString = "Result-Of Ussd: Error " + DateTime.Now;
                    myTracer.WriteErrorLine("Ussd RcCode=" + OpcoSettings.Profile.Voucher.State + ": " + frmVoucherCode.ResultString);
                    break;
                }
                if (cmd.Contains("3333333333") && i == 8)
                {
                    frmVoucherCode.ResultString = String.Empty;
                    OpcoSettings.Profile.Voucher.State = TwoWayState.TimedOut;
                    myTracer.WriteErrorLine("Ussd RcCode=" + OpcoSettings.Profile.Voucher.State + ": " + frmVoucherCode.ResultString);
                    return true;
                }
            }

            return false;
        }
    }
}
