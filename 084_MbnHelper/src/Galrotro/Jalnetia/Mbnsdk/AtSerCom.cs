/*
 * Owns the single static serial port used to exchange AT commands with the modem. OpenSerial opens
 * it at 115200 baud and checks it with a bare "AT"; on success it widens the timeouts, on failure
 * it closes the port. SendSerial writes one command and reads lines until a final result, keeping
 * lines that answer that command and passing the others to UnsolicitedMessage. ReceiveSerial waits
 * for a single line and always treats it as unsolicited. Both refuse to run while spIsValid is
 * false, and that flag is cleared on I/O failures. The diagnostic flag also sends each line to
 * OnAtMonitor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galrotro.Jalnetia.Contracts;
using System.Diagnostics;
using System.Threading;

namespace Galrotro.Jalnetia.Mbnsdk
{
    internal class AtSerCom
    {
        [Serializable]
        [System.Runtime.InteropServices.ComVisible(false)]
        public enum SwitchStatus
        {
            Success = 0,
            NotImplemented,
            Timeout,
            Severe
        };

        internal static event JalnetiaActionWithTicks<string> OnAtMonitor;
        private static MbnsdkWin32Helper.Win32SerialPort sp;
        /// <summary>
        /// Set only after a successful open, and cleared by any I/O, access or unexpected error.
        /// While it is false, SendSerial and ReceiveSerial return Severe at once.
        /// </summary>
        private static bool spIsValid;
        private static bool diagnostic;
        /// <summary>
        /// Static, so it holds the last line read by SendSerial; the final status is taken from it
        /// after the read loop ends.
        /// </summary>
        private static String response;

        internal class UnsolicitedMessage
        {
            private UnsolicitedMessage() { }

            internal static event Action<string> UnsolicitedMessageEvent;

            internal static void ActivateUnsolicitedMessage(string message)
            {
                // The delegate is copied first so an unsubscribe on another thread cannot make it
                // null between the check and the call.
                Action<string> tempEvent = UnsolicitedMessageEvent;
                if (tempEvent != null)
                {
                    tempEvent(message);
                }
            }
        }

        internal static SwitchStatus OpenSerial(string portName)
        {
            SwitchStatus status;

            JalnetiaLogger.Log(TraceLevel.Verbose, "AtC OpenSerial port={0}", portName);
            // The short 1 second timeouts apply only to this probe; after the "AT" check succeeds
            // they are raised to 5 seconds for reads and 2 seconds for writes.
            status = OpenSerial(portName, 115200, 1000, 1000);
            if (status == SwitchStatus.Success)
            {
                List<string> lines;
                status = SendSerial("AT", out lines);
            }

            if (status != SwitchStatus.Success)
            {
                CloseSerial();
            }
            else
            {
                sp.ReadTimeout = 5000;
                sp.WriteTimeout = 2000;
            }

            return status;
        }

        private static SwitchStatus OpenSerial(string portName, int baudRate, int readTimeout, int writeTimeout)
        {
            try
            {
                spIsValid = false;
                sp = new MbnsdkWin32Helper.Win32SerialPort();
                sp.PortName = portName;
                sp.BaudRate = baudRate;
                sp.DtrEnable = true;
                sp.Open();
                sp.NewLine = "\r\n";
                sp.ReadTimeout = readTimeout;
                sp.WriteTimeout = writeTimeout;
                spIsValid = true;
                return SwitchStatus.Success;
            }
            catch (System.IO.IOException exc)
            {
                JalnetiaLogger.Log(TraceLevel.Warning, "AtC OpenSerial: {0}", exc);
                return SwitchStatus.Severe;
            }
            catch (Exception exc)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC OpenSerial: {0}", exc);
                return SwitchStatus.Severe;
            }
        }

        internal static void ATMonitoring(bool on)
        {
            diagnostic = on;
        }

        internal static SwitchStatus CloseSerial()
        {
            try
            {
                JalnetiaLogger.Log(TraceLevel.Verbose, "AtC Close");
                sp.Close();
                sp = null;
            }
            catch (Exception)
            {
            }
            // Close errors are swallowed, so this always reports Success.
            return SwitchStatus.Success;
        }

        internal static SwitchStatus SendSerial(String command, out List<string> lines)
        {
            lines = new List<string>();
            string urcHead = string.Empty;

            if (!spIsValid)
            {
                return SwitchStatus.Severe;
            }

            int ix;
            // Works out the prefix that replies to this command carry. Example: "AT+CSQ?" gives ix
            // 6, so urcHead is "+CSQ:", and "AT+COPS=0" gives "+COPS:". For a bare "AT", ix is -1,
            // urcHead stays empty and every non-final line is kept as a reply.
            if ((ix = command.IndexOf('=')) == -1)
            {
                ix = command.IndexOf('?');
            }
            if (ix > 2)
            {
                //remove AT and following with ':'
                urcHead = command.Substring(2, ix - 2) + ":";
            }

            try
            {
                JalnetiaLogger.Log(TraceLevel.Verbose, "AtC M> {0}", command);
                if (diagnostic) DelegateHandler.AsyncInvoke<string>(OnAtMonitor, command, JalnetiaTickCount.TickCount);

                sp.WriteLine(command);
                bool moreLines;
                do
                {
                    moreLines = true;
                    int readLinesCount = 1800;
                    // Blank lines are skipped with 100 ms pauses, up to 1800 retries, after which
                    // an empty line is processed as it is. A read timeout ends the whole call as
                    // Timeout.
                    while (true)
                    {
                        response = sp.ReadLine().Trim();
                        if (response.Length != 0 || readLinesCount-- <= 0) break;
                        Thread.Sleep(100);
                    }
                    JalnetiaLogger.Log(TraceLevel.Verbose, "AtC M<    {0}", response);
                    if (diagnostic) DelegateHandler.AsyncInvoke<string>(OnAtMonitor, response, JalnetiaTickCount.TickCount);

                    if (response == "OK")
                    {
                        moreLines = false;
                    }
                    else if (response.Contains("ERROR") || response.Contains("COMMAND NOT SUPPORT"))
                    {
                        // This one CME error message does not end the exchange; reading goes on
                        // until OK or another error.
                        if (!response.Contains("CME ERROR: invalid characters in text string")) moreLines = false;
                    }
                    else if (string.IsNullOrEmpty(urcHead) || response.StartsWith(urcHead, StringComparison.Ordinal))
                    {
                        lines.Add(response);
                    }
                    else
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "SendSerial: ActivateUnsolicited");
                        AtSerCom.UnsolicitedMessage.ActivateUnsolicitedMessage(response);
                    }
                } while (moreLines);

                // OK gives Success, a COMMAND NOT SUPPORT line gives NotImplemented, and any other
                // error line gives Severe.
                if (response == "OK")
                {
                    return SwitchStatus.Success;
                }
                if (response.Contains("COMMAND NOT SUPPORT"))
                {
                    return SwitchStatus.NotImplemented;
                }
                return SwitchStatus.Severe;
            }
            catch (TimeoutException)
            {
                JalnetiaLogger.Log(TraceLevel.Warning, "AtC SendSerial - timeout");
                return SwitchStatus.Timeout;
            }
            catch (System.IO.IOException)
            {
                JalnetiaLogger.Log(TraceLevel.Warning, "AtC ReceiveSerial: System.IO.IOException");
                spIsValid = false;
                return SwitchStatus.Severe;
            }
            catch (UnauthorizedAccessException)
            {
                JalnetiaLogger.Log(TraceLevel.Warning, "AtC ReceiveSerial: System.UnauthorizedAccessException");
                spIsValid = false;
                return SwitchStatus.Severe;
            }
            catch (Exception exc)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC SendSerial: {0}", exc);
                spIsValid = false;
                return SwitchStatus.Severe;
            }
        }

        internal static SwitchStatus ReceiveSerial(int timeout, out string line)
        {
            line = string.Empty;
            if (!spIsValid)
            {
                return SwitchStatus.Severe;
            }

            int read_timeout = 4000;
            try
            {
                // The port timeout is replaced only for this call and put back in the finally
                // block, so SendSerial keeps its own timeouts.
                read_timeout = sp.ReadTimeout;
                sp.ReadTimeout = timeout;
                int readLinesCount = 1800;
                while (true)
                {
                    line = sp.ReadLine().Trim();
                    if (line.Length != 0 || readLinesCount-- <= 0) break;
                    Thread.Sleep(100);
                }
                JalnetiaLogger.Log(TraceLevel.Verbose, "AtC M< {0}", line);
                if (!string.IsNullOrEmpty(line))
                {
                    if (diagnostic) DelegateHandler.AsyncInvoke<string>(OnAtMonitor, line, JalnetiaTickCount.TickCount);

                    JalnetiaLogger.Log(TraceLevel.Info, "ReceiveSerial: ActivateUnsolicited");
                    AtSerCom.UnsolicitedMessage.ActivateUnsolicitedMessage(line);
                }
                return SwitchStatus.Success;
            }
            catch (TimeoutException)
            {
                return SwitchStatus.Timeout;
            }
            catch (System.IO.IOException)
            {
                JalnetiaLogger.Log(TraceLevel.Warning, "AtC ReceiveSerial: System.IO.IOException");
                spIsValid = false;
                return SwitchStatus.Severe;
            }
            catch (UnauthorizedAccessException)
            {
                JalnetiaLogger.Log(TraceLevel.Warning, "AtC ReceiveSerial: System.UnauthorizedAccessException");
                spIsValid = false;
                return SwitchStatus.Severe;
            }
            catch (Exception exc)
            {
                JalnetiaLogger.Log(TraceLevel.Error, "AtC ReceiveSerial: {0}", exc);
                spIsValid = false;
                return SwitchStatus.Severe;
            }
            finally
            {
                try { sp.ReadTimeout = read_timeout; }
                catch (Exception) { }
            }
        }
    }
}
