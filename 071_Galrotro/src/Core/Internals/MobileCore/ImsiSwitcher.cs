/*
 * Switches a mobile modem between national and international IMSI by sending AT commands over a
 * serial port. Switch picks a routine by switch type. Each routine opens the shared static port
 * through OpenSerial, drains pending input with silent ReceiveSerial calls, turns off echo, runs
 * its command sequence through SendSerial and closes the port in finally. SendSerial and
 * ReceiveSerial turn port timeouts and exceptions into L2ImsiSwitchResult values instead of
 * throwing, so the routines branch on return codes. A full run of either routine ends with a modem
 * restart and a fixed 50 s sleep, so a successful switch blocks the caller for about that long.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Win32;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;
using Win32SerialPort = MbnsdkWin32Helper.Win32SerialPort;

namespace Galrotro.Core.Internals.MobileCore
{
    internal static class ImsiSwitcher
    {
        #region Member

        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MOBILE, "MOBILE");

        /// <summary>
        /// One port object is shared by every method here. Each switch opens it at its start and
        /// closes it in finally, and ReceiveSerial and SwitchGalvorio change its ReadTimeout only
        /// for a while.
        /// </summary>
        private static Win32SerialPort sp = new Win32SerialPort();

        #endregion

        #region Interface

        /// <summary>
        /// Dispatches on the switch type. None and unknown values give NotSupported, and an unknown
        /// value is also logged. Any exception escaping a routine is logged and mapped to
        /// SystemError.
        /// </summary>
        internal static L2ImsiSwitchResult Switch(ImsiSwitchType imsiSwitch, string portName, ImsiType imsiType)
        {
            using (var tracer = new Tracer())
            {
                try
                {
                    switch (imsiSwitch)
                    {
                        case ImsiSwitchType.None:
                            {
                                return L2ImsiSwitchResult.NotSupported;
                            }

                        case ImsiSwitchType.Galvorio:
                            {
                                return SwitchGalvorio(portName, imsiType);
                            }
                    
                        case ImsiSwitchType.Zte3G:
                            {
                                return SwitchZte3G(portName, imsiType);
                            }
                    
                        default:
                            {
                                tracer.WriteErrorLine("Default: " + imsiSwitch.ToString());
                                return L2ImsiSwitchResult.NotSupported;
                            }
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex.ToString());
                    return L2ImsiSwitchResult.SystemError;
                }
            }
        }

        /// <summary>
        /// Returns the decimal number written just before the first listed entry found in the line,
        /// or empty if none is found. Entries are tried in array order, and the first one present
        /// decides the result even when no digits precede it. Example: for line "7,12,ABC" and
        /// entry ",ABC", IndexOf gives 4, the loop walks back over '2' then '1' and stops at ',',
        /// giving "12".
        /// </summary>
        private static string FindEntry(string line, string[] entries)
        {
            // Search entry
            foreach (string entry in entries)
            {
                // A match at position 0 fails the index > 0 test below, and the search moves on to
                // the next entry.
                int index = line.IndexOf(entry);

                // Entry found
                if (index > 0)
                {
                    // Find number of entry
                    string result = String.Empty;
                    // Digits are prepended while walking left, so they come out in reading order;
                    // the index > 0 check keeps line[index - 1] in range.
                    while (index > 0 && line[index - 1] >= '0' && line[index - 1] <= '9')
                    {
                        index--;
                        result = line[index] + result;
                    }

                    // Return entry number
                    return result;
                }
            }

            // Return no entry
            return String.Empty;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Opens at 115200 baud with a 3 s read and 1 s write timeout, drains, disables echo,
        /// queries ^IMSICHG and checks that the reply allows switching. It then sends the switch
        /// and, with pauses, CFUN=4 and CFUN=6. Any step not returning Okay is returned as is,
        /// except the accepted timeout on the switch command.
        /// </summary>
        private static L2ImsiSwitchResult SwitchGalvorio(string portName, ImsiType imsiType)
        {
            using (var tracer = new Tracer())
            {
                string line1;

                try
                {
                    // Open serial port
                    var result = OpenSerial(portName, 115200, 3000, 1000);
                    if (result != L2ImsiSwitchResult.Okay)
                    {
                        return result;
                    }

                    // Delete all pending data
                    ReceiveSerial(999, out line1);
                    // Both drain reads use timeout 999, which ReceiveSerial treats as silent, so
                    // an idle port returns Okay without a warning; both results are ignored.
                    ReceiveSerial(999, out line1);

                    // Delete echoing, set Error message to resulte messages
                    result = SendSerial("ATE0", out line1);
                    if (result != L2ImsiSwitchResult.Okay)
                    {
                        return result;
                    }
                    // The result of AT+CMEE=2 is not checked, so the switch continues even if the
                    // modem rejects it.
                    SendSerial("AT+CMEE=2", out line1);

                    // Get possible IMSI modes
                    result = SendSerial("AT^IMSICHG?", out line1);
                    if (result != L2ImsiSwitchResult.Okay)
                    {
                        return result;
                    }

                    // Test if possible modes can be found
                    int index = line1.IndexOf("^IMSICHG:");
                    logger.Log(
                        index < 0 ? TraceLevel.Warning : TraceLevel.Info, 
                        "Line=" + line1.Replace('\n', '.').Replace('\r', '.') + ", Index=" + index);

                    if (index < 0)
                    {
                        return L2ImsiSwitchResult.SystemError;
                    }

                    //Find direct hit
                    index = index + 9;
                    if (line1[index] == ' ')
                    {
                        index++;
                    }

                    // IMSI switching not supported
                    if (line1[index] == '0')
                    {
                        return L2ImsiSwitchResult.NotSupported;
                    }

                    // Only one IMSI possible switching not necessary
                    if (line1[++index] == '0')
                    {
                        return L2ImsiSwitchResult.NotSupported;
                    }

                    if (line1[++index] == ' ')
                    {
                        index++;
                    }

                    // Determine switching code
                    string active;
                    // International selects mode 1; every other ImsiType selects 0.
                    if (imsiType == ImsiType.International)
                    {
                        active = "1";
                    }
                    else
                    {
                        active = "0";
                    }

                    // Read timeout is temprorary changed to 20 seconds
                    int timeout = sp.ReadTimeout;
                    sp.ReadTimeout = 20000;

                    // Switch for national or international IMSI
                    result = SendSerial("AT^IMSICHG=" + active, out line1);
            
                    // Restore read timeout
                    sp.ReadTimeout = timeout;

                    if (result == L2ImsiSwitchResult.Timeout)
                    {
                        // Switch has done its work but a new attach has to be done
                        return L2ImsiSwitchResult.Okay;
                    }

                    if (result != L2ImsiSwitchResult.Okay)
                    {
                        return result;
                    }

                    // Restart modem 
                    result = SendSerial("AT+CFUN=4", out line1);
                    if (result != L2ImsiSwitchResult.Okay)
                    {
                        return result;
                    }

                    // Pause of 1 s between the two CFUN commands.
                    Thread.Sleep(1000);

                    result = SendSerial("AT+CFUN=6", out line1);
                    if (result != L2ImsiSwitchResult.Okay)
                    {
                        return result;
                    }

                    // Waits 50 s with the port still open before reporting success; the port is
                    // closed only in finally.
                    Thread.Sleep(50000);
            
                    return result;
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex.ToString());
                    return L2ImsiSwitchResult.SystemError;
                }
                finally
                {
                    CloseSerial();
                }
            }
        }

        /// <summary>
        /// Works the modem's setup menu through AT commands. It opens at 115200 baud with a 5 s
        /// read and 2 s write timeout and starts the menu. It selects the numbered main entry
        /// matching localRoaming, reads the submenu and selects the numbered entry for the wanted
        /// IMSI type. It then goes back to the main menu and resets the modem.
        /// </summary>
        private static L2ImsiSwitchResult SwitchZte3G(string portName, ImsiType imsiType)
        {
            // Entries to detect international and national IMSI (found in ZTE 3450)
            string[] localRoaming = new[] { ",487574636820526F616D", ",496E7465726E6174696F6E616C20526F616D696E67" };
            // Submenu markers searched for a national IMSI, tried in this order.
            string[] entriesLocal = new[] { ",4875746368;", ",566F6461666F6E6520494E;" };
            // The single submenu marker for an international IMSI.
            string[] entriesForeign = new[] { ",496E7465726E6174696F6E616C;" };

            // Variables
            var result = L2ImsiSwitchResult.NotSupported;

            string line = string.Empty;
            string menuEntry = string.Empty;
            string subMenuEntry = string.Empty;

            // Set once the menu commands begin and cleared after the regular reset. While it is
            // true, finally sends the reset itself, so an early return or an exception still
            // resets the modem.
            bool modemReset = false;

            using (var tracer = new Tracer("Port=" + portName + ", Type=" + imsiType))
            {
                try
                {
                    // Open serial port
                    result = OpenSerial(portName, 115200, 5000, 2000);
                    if (result != L2ImsiSwitchResult.Okay)
                    {
                        return result;
                    }

                    // Receive all pending data
                    ReceiveSerial(999, out line);
                    ReceiveSerial(999, out line);

                    // Delete echoing, set Error message to resulte messages
                    SendSerial("ATE0", out line);
                    // Failures of ATE0, CMEE and ATI are ignored here; only the result of starting
                    // the menu is checked.
                    SendSerial("AT+CMEE=2", out line);

                    // Ask for device info
                    SendSerial("ATI", out line);
                    modemReset = true;

                    // Start setup menu (to avoid intermittent problems call setup for setting two times)
                    result = SendSerial("AT+ZSTM", out line);
                    if (result != L2ImsiSwitchResult.Okay)
                    {
                        return result;
                    }

                    // Search setup entry "International" or "National"
                    menuEntry = FindEntry(line, localRoaming);
                    // FindEntry returns empty when no marker matched, which ends the switch as
                    // NotSupported.
                    if (menuEntry == string.Empty)
                    {
                        // Entries not found
                        logger.Log(TraceLevel.Warning, "Menu entry not found");
                        return L2ImsiSwitchResult.NotSupported;
                    }

                    // Select main menu entry
                    logger.Log(TraceLevel.Info, "Menu entry: " + menuEntry);

                    // Select main menu entry
                    result = SendSerial("AT+ZSELM=" + menuEntry, out line);
                    if (result != L2ImsiSwitchResult.Okay)
                    {
                        return result;
                    }

                    // Get entry for national or international IMSI
                    result = ReceiveSerial(3000, out line);

                    // Search submenu
                    int lastIndex = line.IndexOf("+ZSTI:");

                    // Verify submenu
                    if (lastIndex < 0)
                    {
                        logger.Log(TraceLevel.Error, 
                                   "+ZSTI: missing, sub menu entry not reported. Line=" + line);
                    }

                    // Parse entries for national or international IMSI
                    if (imsiType == ImsiType.International)
                    {
                        subMenuEntry = FindEntry(line, entriesForeign);

                        // Verify result
                        if (subMenuEntry == string.Empty)
                        {
                            // Entry not found
                            logger.Log(TraceLevel.Warning, "Submenu entry international not found");
                            return L2ImsiSwitchResult.NotSupported;
                        }
                    }
                    else
                    {
                        subMenuEntry = FindEntry(line, entriesLocal);

                        // Verify result
                        if (subMenuEntry == string.Empty)
                        {
                            // Entry not found
                            logger.Log(TraceLevel.Warning, "Submenu entry national not found");
                            return L2ImsiSwitchResult.NotSupported;
                        }
                    }

                    // Enter submenu
                    result = SendSerial("AT+ZSELI=" + subMenuEntry, out line);
                    if (result != L2ImsiSwitchResult.Okay)
                    {
                        return result;
                    }

                    // Switch to operator roaming list
                    ReceiveSerial(3000, out line);

                    // Go to main menu
                    result = SendSerial("AT+ZBK=0", out line);

                    // Get answers (menu scrolling and header)
                    result = ReceiveSerial(3000, out line);
                    result = ReceiveSerial(3000, out line);

                    // Do a self resetting of the modem
                    result = SendSerial("AT+CFUN=1,1", out line);
                    Thread.Sleep(50000);

                    // Reads one pending line with a 1 ms timeout; its result is ignored, and a
                    // timeout only logs a warning.
                    ReceiveSerial(1, out line);
                    // Cleared before the check so finally does not reset the modem a second time.
                    modemReset = false;

                    if (result != L2ImsiSwitchResult.Okay)
                    {
                        // A failed reset is reported as Error, not as the code SendSerial
                        // returned.
                        return L2ImsiSwitchResult.Error;
                    }

                    // Success
                    return L2ImsiSwitchResult.Okay;
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex.ToString());
                    return L2ImsiSwitchResult.SystemError;
                }
                finally
                {
                    // Check for missing reset
                    if (modemReset)
                    {
                        SendSerial("AT+CFUN=1,1", out line);
                        // A shorter 2 s wait follows this fallback reset before the port is
                        // closed.
                        Thread.Sleep(2000);
                    }

                    CloseSerial();
                }
            }
        }

        #endregion

        #region Serial Port

        /// <summary>
        /// <para>Supported port names:</para>
        ///  - COM2
        ///  - COM19;COM20;COM21
        /// </summary>
        private static L2ImsiSwitchResult OpenSerial(string portNames, int baudRate, 
                                                     int readTimeout, int writeTimeout)
        {
            // Tries each semicolon-separated name in order and returns on the first Okay. If none
            // opens, the last attempt's result, SystemError, is returned.
            using (new Tracer(portNames))
            {
                string[] portSingle = portNames.Split(';');
                var result = L2ImsiSwitchResult.SystemError;

                foreach (string s in portSingle)
                {
                    result = OpenSerialSingle(s, baudRate, readTimeout, writeTimeout);
                    if (result == L2ImsiSwitchResult.Okay)
                    {
                        return result;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// On any exception the port is closed again, so the next name tried by OpenSerial starts
        /// from a closed port. Read and write timeouts and the CRLF line ending are set only after
        /// Open succeeds.
        /// </summary>
        private static L2ImsiSwitchResult OpenSerialSingle(string portName, int baudRate, 
                                                           int readTimeout, int writeTimeout)
        {
            try
            {
                // Open serial port
                sp.PortName = portName;
                sp.BaudRate = baudRate;

                sp.Open();
                sp.ReadTimeout = readTimeout;
                sp.WriteTimeout = writeTimeout;
                sp.NewLine = "\r\n";

                return L2ImsiSwitchResult.Okay;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Warning, ex, "OpenSerial(" + portName + ")");
                CloseSerial();
                return L2ImsiSwitchResult.SystemError;
            }
        }

        /// <summary>
        /// Errors on close are swallowed and Okay is returned every time, so it can run in finally
        /// blocks and after failed opens.
        /// </summary>
        private static L2ImsiSwitchResult CloseSerial()
        {
            try
            {
                sp.Close();
            }
            catch (Exception)
            {
            }

            return L2ImsiSwitchResult.Okay;
        }

        /// <summary>
        /// Writes the command and collects reply lines into line, each followed by CRLF, until one
        /// is exactly OK, contains ERROR or contains COMMAND NOT SUPPORT. That last line sets the
        /// result: OK gives Okay, COMMAND NOT SUPPORT gives NotSupported, and other lines give
        /// SystemError. Example: the reply "+CME ERROR: x" ends the loop with SystemError and line
        /// "+CME ERROR: x\r\n".
        /// </summary>
        private static L2ImsiSwitchResult SendSerial(string command, out string line)
        {
            line = string.Empty;

            try
            {
                // Send command and display it in log
                logger.Log(TraceLevel.Info, "> " + command);
                sp.WriteLine(command);

                // Read line
                string answer;
                do
                {
                    // Read line and wait if nothing was received immediately
                    int retry = 1800;
                    while (true)
                    {
                        answer = sp.ReadLine().Trim();
                        if (answer.Length != 0 || retry <= 0)
                        {
                            break;
                        }

                        retry--;
                        Thread.Sleep(100);
                    }

                    // Append answer
                    logger.Log(TraceLevel.Info, "< " + answer);
                    // The accumulated text lets callers such as SwitchGalvorio search replies that
                    // came before the final OK.
                    line = line + answer + "\r\n";
                } while ((answer != "OK") && 
                         (answer.Contains("ERROR") == false) && 
                         (answer.Contains("COMMAND NOT SUPPORT") == false));

                // Check result
                if (answer == "OK")
                {
                    return L2ImsiSwitchResult.Okay;
                }

                if (answer.Contains("COMMAND NOT SUPPORT"))
                {
                    return L2ImsiSwitchResult.NotSupported;
                }

                return L2ImsiSwitchResult.SystemError;
            }
            catch (System.TimeoutException)
            {
                // A read timeout gives Timeout, which SwitchGalvorio treats as success after the
                // switch command.
                logger.Log(TraceLevel.Error, "SendSerial - timeout");
                return L2ImsiSwitchResult.Timeout;
            }

            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "SendSerial - system");
                return L2ImsiSwitchResult.SystemError;
            }
        }

        /// <summary>
        /// Reads one non-blank line with the given read timeout, without sending anything or
        /// waiting for OK, and restores the previous ReadTimeout in finally. The timeout value 999
        /// doubles as a silent flag: on a read timeout it returns Okay without a warning, while any
        /// other value returns SystemError.
        /// </summary>
        private static L2ImsiSwitchResult ReceiveSerial(int timeout, out string line)
        {
            line = string.Empty;

            int oldReadTimeout = sp.ReadTimeout;
            sp.ReadTimeout = timeout;

            try
            {
                // Same blank-line retry as SendSerial: up to 1800 waits of 100 ms each.
                int retry = 1800;
                while (true)
                {
                    line = sp.ReadLine().Trim();
                    if (line.Length != 0 || retry <= 0)
                    {
                        break;
                    }

                    retry--;
                    Thread.Sleep(100);
                }

                // Success
                logger.Log(TraceLevel.Info, "< " + line);
                return L2ImsiSwitchResult.Okay;
            }
            catch (System.TimeoutException)
            {
                // Only in silent mode no error is generated
                if (timeout != 999)
                {
                    logger.Log(TraceLevel.Warning, "ReceiveSerial - timeout");
                    return L2ImsiSwitchResult.SystemError;
                }

                return L2ImsiSwitchResult.Okay;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "ReceiveSerial - system");
                return L2ImsiSwitchResult.SystemError;
            }
            finally
            {
                sp.ReadTimeout = oldReadTimeout;
            }
        }

        #endregion
    }
}
