/*
 * Checks and applies a network adapter's IP and DNS configuration, and converts that configuration
 * to and from a line-based text form. IPv4 state is read and set through an IL0WmiHandler that
 * LinkToObjects stores once. Each public method first calls CheckLinked and returns false or does
 * nothing until that has happened. PerformAction sets the IPv4 address or DHCP, rewrites IPv4 DNS
 * only when IsDnsOk reports a difference, then hands any manual IPv6 settings to
 * ManualIp6Settings. ManualIp6Settings runs a sequence of netsh commands through StartNetsh, with
 * one logging handler per command.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Galrotro.Base.Contracts;
using Galrotro.Base.Interfaces;
using Galrotro.LogEngine;

namespace Galrotro.Base.Internals.NetworkAdapterConfigHandler
{
    /// <summary>
    /// One instance serves all three interfaces, so callers reaching it through any of them share
    /// the same link state and WMI handler.
    /// </summary>
    internal class NetworkAdapterConfigHandler : INetworkAdapterConfigHandler, IL0NetworkAdapterConfigHandlerInService, IL0NetworkAdapterConfigHandlerInProcess
    {
        private static readonly Logger logger =
            LoggerProvider.GetKnownLogger(KnownLoggerType.Internals, "NETWORK");

        /// <summary>
        /// Set to true once by LinkToObjects, together with wmiHandler, and never reset, so linking
        /// is one-way.
        /// </summary>
        private bool linked;
        private readonly object linkedLock;
        /// <summary>
        /// Null until LinkToObjects runs; methods dereference it only after CheckLinked has passed.
        /// </summary>
        private IL0WmiHandler wmiHandler;

        /// <summary>
        /// Read under linkedLock, the same lock LinkToObjects holds while storing wmiHandler and
        /// setting the flag.
        /// </summary>
        internal bool Linked
        {
            get
            {
                lock (linkedLock)
                {
                    return linked;
                }
            }
        }

        /// <summary>
        /// Returns whatever the WMI handler reports for the adapter's existence; an unlinked
        /// handler also gives false, so both cases look the same to the caller.
        /// </summary>
        public bool IsAdapterReadyToUse(Guid adapterId)
        {
            if (!CheckLinked("IsAdapterReadyToUse"))
            {
                return false;
            }
            return wmiHandler.NetworkAdapterExists(adapterId);
        }

        public bool IsIpOk(Guid adapterId, string ip)
        {
            if (!CheckLinked("IsIpOk"))
            {
                return false;
            }
            var ips = new List<string>();
            wmiHandler.GetNetworkAdapterIpAddresses(adapterId, ips);
            foreach (string tmp in ips)
            {
                if (tmp == ip) return true;
            }

            return false;
        }

        /// <summary>
        /// True only when the adapter's DNS list has the same length as dns and matches it entry by
        /// entry in the same order. For example, configured {a, b} against {b, a} fails on the
        /// first entry, and configured {a} against {a, b} fails on the count before any entry is
        /// compared. The isDnsOk flag is set at the first differing entry and then leads to false.
        /// dns must not be null.
        /// </summary>
        public bool IsDnsOk(Guid adapterId, string[] dns)
        {
            var isDnsOk = false;
            logger.Log(TraceLevel.Info, "IsDnsOk:");
            if (!CheckLinked("IsDnsOk"))
            {
                logger.Log(TraceLevel.Info, "Not linked yet, return false");
                return false;
            }
            var configuredDnsList = new List<string>();
            wmiHandler.GetNetworkAdapterDnsServers(adapterId, configuredDnsList);
            if (dns.Length != configuredDnsList.Count)
            {
                logger.Log(TraceLevel.Info, "Different number of DNS servers");
                return false;
            }
            int i = 0;
            foreach (string configDns in configuredDnsList)
            {
                if (configDns != dns[i++])
                {
                    isDnsOk = true;
                    break;
                }
            }
            if (isDnsOk)
            {
                logger.Log(TraceLevel.Info, "At least 1 DNS server did not match the desired DNS servers");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Applies configData in a fixed order: IPv4 address or DHCP, then IPv4 DNS, then IPv6.
        /// Every exception, including the ArgumentNullException for a null configData, is caught
        /// and logged here, so callers never see a failure. A throw part-way through leaves the
        /// earlier steps applied.
        /// </summary>
        public void PerformAction(IL0NetworkAdapterConfigData configData)
        {
            try
            {
                logger.Log(TraceLevel.Info, "PerformAction");

                if (!CheckLinked("PerformAction"))
                {
                    logger.Log(TraceLevel.Info, "PerformAction:Not linked yet, exit");
                    return;
                }

                if (configData == null) throw new ArgumentNullException("configData");

                if (configData.UseManualIpAddress)
                {
                    // Either branch runs on every call that gets this far, so each call sets the
                    // IPv4 mode to either static or DHCP.
                    wmiHandler.SetNetworkAdapterStaticIp(configData.NetworkAdapterId, configData.IpAddress, "");
                }
                else
                {
                    wmiHandler.EnableNetworkAdapterDhcp(configData.NetworkAdapterId);
                }

                if (configData.UseManualDns)
                {
                    // set IPv4 DNS addresses
                    String[] tmp = {configData.PrimaryDns, configData.SecondaryDns};
                    // The two-element array is compared with the adapter's list, so an adapter
                    // holding only the primary server differs by count and is rewritten. When
                    // UseManualDns is false, the existing IPv4 DNS settings are left untouched.
                    bool dnsIsOk = IsDnsOk(configData.NetworkAdapterId, tmp);
                    logger.Log(TraceLevel.Info, String.Concat("PerformAction:dnsIsOk =", dnsIsOk.ToString()));
                    if (!dnsIsOk)
                    {
                        wmiHandler.SetNetworkAdapterDnsSearchOrder(configData.NetworkAdapterId, tmp);
                    }
                }

                // The same test is repeated inside ManualIp6Settings, which also returns early
                // when neither flag is set.
                if(configData.UseManualDnsV6 || configData.UseManualIpAddressV6)
                {
                    ManualIp6Settings(configData);
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        /// <summary>
        /// Runs each netsh command through StartNetsh, which waits before the next command starts.
        /// Each input is checked just before the step that uses it, so an accepted IPv6 address is
        /// already applied when a rejected DNS value ends the method. Exceptions are logged by
        /// message only and not rethrown.
        /// </summary>
        private void ManualIp6Settings(IL0NetworkAdapterConfigData configData)
        {
            using(var tracer = new Tracer()) {
                try {
                    if(!configData.UseManualDnsV6 && !configData.UseManualIpAddressV6)
                    {
                        logger.Log(TraceLevel.Info, "No manual IPv6 settings to set.");
                        return;
                    }

                    // connection_id or device_id, use netsh with the id with \"id\".
                    // e.g. netsh interface IPv6 set dnsserver "Wireless Network Connection" static fec0:0:0:ffff::1
                    string nicId = wmiHandler.GetNetworkAdapterName(configData.NetworkAdapterId);
                    // Without an adapter name no netsh command can be built, so nothing
                    // IPv6-related is changed.
                    if (string.IsNullOrEmpty(nicId))
                    {
                        logger.Log(TraceLevel.Info, "ManualIP6Settings:Cannot find NIC, id=" + configData.DeviceId);
                        return;
                    }
                    // Spaces are allowed because the name is placed inside double quotes. A quote
                    // or control character could end that quoted argument, so such a name stops
                    // the method before any netsh call.
                    if (!IsSafeNetshValue(nicId, true))
                    {
                        logger.Log(TraceLevel.Error, "ManualIP6Settings:Invalid NIC name");
                        return;
                    }
                    string parameters = string.Empty;
                    NetshOutputHandlerDelegate outputHandler;
                    int timeInMilliseconds = 0;

                    // NOTE:  when there is a conjunction, remember the space after the last parameter
                    // e.g.   netsh interface IPv6 set address "Local Area Connection" 2006:0:0:0::5 store=active
                    if(configData.UseManualIpAddressV6)
                    {
                        // The address is written without quotes, so whitespace would split it into
                        // extra netsh arguments and is rejected. A null or empty address passes
                        // this check.
                        if (!IsSafeNetshValue(configData.IpAddressV6, false))
                        {
                            logger.Log(TraceLevel.Error, "ManualIP6Settings:Invalid IPv6 address");
                            return;
                        }
                        // disable privacy extension
                        parameters = "interface IPv6 set privacy state=disabled store=active";
                        outputHandler = NetshProcPrivacyOutputHandler;
                        timeInMilliseconds = 100;
                        // The privacy command gets a 100 ms wait and the address command gets 2000
                        // ms.
                        StartNetsh(parameters, timeInMilliseconds, outputHandler);
                        // set address
                        parameters = "interface IPv6 set address \"" + nicId + "\" " +
                                     configData.IpAddressV6 +
                                     " store=active";
                        outputHandler = NetshProcIpAddrOutputHandler;
                        timeInMilliseconds = 2000;
                        StartNetsh(parameters, timeInMilliseconds, outputHandler);
                    }
                    if(configData.UseManualDnsV6)
                    {
                        // Both servers are checked before either is sent, so a rejected secondary
                        // also leaves the primary unchanged.
                        if (!IsSafeNetshValue(configData.PrimaryDnsV6, false) ||
                            !IsSafeNetshValue(configData.SecondaryDnsV6, false))
                        {
                            logger.Log(TraceLevel.Error, "ManualIP6Settings:Invalid IPv6 DNS server");
                            return;
                        }
                        // set dns1
                        parameters = "interface IPv6 set dnsserver \"" + nicId + "\" static " +
                                        configData.PrimaryDnsV6;
                        outputHandler = NetshProcDns1OutputHandler;
                        // The 14000 ms wait stays in timeInMilliseconds and is reused for the
                        // secondary-server command.
                        timeInMilliseconds = 14000;
                        StartNetsh(parameters, timeInMilliseconds, outputHandler);
                        // set dns2
                        parameters = "interface IPv6 add dnsserver \"" + nicId + "\" " +
                                        configData.SecondaryDnsV6 +
                                        " index=2";
                        outputHandler = NetshProcDns2OutputHandler;
                        StartNetsh(parameters, timeInMilliseconds, outputHandler);
                    }
                }
                catch(Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex.Message);
                }
            }
        }

        /// <summary>
        /// Rejects a value containing a double quote, any control character, or, when allowSpaces
        /// is false, any whitespace. Null and empty strings are accepted. For example, "fe80::1"
        /// passes, "fe80::1 x" fails when spaces are not allowed, and "Wi Fi" passes only when they
        /// are.
        /// </summary>
        private static bool IsSafeNetshValue(string value, bool allowSpaces)
        {
            if (string.IsNullOrEmpty(value))
            {
                return true;
            }
            foreach (char c in value)
            {
                if (c == '"' || char.IsControl(c) || (!allowSpaces && char.IsWhiteSpace(c)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Has the same parameters as Process.OutputDataReceived handlers, so the static handlers
        /// below can be passed to StartNetsh and subscribed through Invoke.
        /// </summary>
        public delegate void NetshOutputHandlerDelegate(object sendingProcess, DataReceivedEventArgs outLine);

        /// <summary>
        /// Runs netsh with parameters, streams each output line to outputHandler and waits up to
        /// time milliseconds. A negative time becomes 0, which checks for exit without waiting.
        /// Standard input is redirected so "bye" can be written afterwards, and the Process object
        /// is disposed in every case. A netsh still running after the wait is not killed here.
        /// </summary>
        private void StartNetsh(string parameters, int time, NetshOutputHandlerDelegate outputHandler)
        {
            logger.Log(TraceLevel.Info, "StartNetsh:parameters=" + parameters);
            if(time < 0)
            {
                time = 0;
            }
            var netshProc = new Process();
            try
            {
                var netshProcInfo = new ProcessStartInfo();
                netshProcInfo.FileName = "netsh";
                netshProcInfo.UseShellExecute = false;
                netshProcInfo.RedirectStandardInput = true;
                netshProcInfo.RedirectStandardOutput = true;
                // Subscribed before BeginOutputReadLine starts the asynchronous reads, so every
                // line reaches the handler.
                netshProc.OutputDataReceived += outputHandler.Invoke;
                netshProcInfo.Arguments = parameters;
                netshProc.StartInfo = netshProcInfo;
                if(!netshProc.Start())
                {
                    logger.Log(TraceLevel.Error, "Start netsh process failed, cannot set IPv6 DNS and/or fixed address");
                }
                netshProc.PriorityClass = ProcessPriorityClass.AboveNormal;
                netshProc.BeginOutputReadLine();
                StreamWriter inStream = netshProc.StandardInput;
                if(netshProc.WaitForExit(time))
                {
                    // bye is written whether or not netsh exited in time, which ends an
                    // interactive netsh waiting on input; the pipe of an exited netsh may be closed.
                    try
                    {
                        inStream.WriteLine("bye");
                    }
                    catch (IOException)
                    {
                    }
                }
                else
                {
                    inStream.WriteLine("bye");
                }
                // Closing the input after "bye" gives netsh end of input.
                inStream.Close();
            }
            finally
            {
                netshProc.Dispose();
            }
        }

        /// <summary>
        /// Logs each output line of the primary IPv6 DNS command. Data is null once the output
        /// stream has ended, and that final call logs only the header.
        /// </summary>
        private static void NetshProcDns1OutputHandler(Object sendingProcess,
            DataReceivedEventArgs outLine)
        {
            logger.Log(TraceLevel.Info, "NetshProcOutputHandler");
            if(outLine.Data != null)
            {
                logger.Log(TraceLevel.Info, "netshProc output DNS1:" + outLine.Data);
            }
        }

        /// <summary>
        /// Same as the primary DNS handler, for the secondary-server command.
        /// </summary>
        private static void NetshProcDns2OutputHandler(Object sendingProcess,
            DataReceivedEventArgs outLine)
        {
            logger.Log(TraceLevel.Info, "NetshProcDns2OutputHandler");
            if(outLine.Data != null)
            {
                logger.Log(TraceLevel.Info, "netshProc output DNS2:" + outLine.Data);
            }
        }

        /// <summary>
        /// Same pattern, for the privacy-state command.
        /// </summary>
        private static void NetshProcPrivacyOutputHandler(Object sendingProcess,
            DataReceivedEventArgs outLine)
        {
            logger.Log(TraceLevel.Info, "NetshProcPrivacyOutputHandler");
            if(outLine.Data != null)
            {
                logger.Log(TraceLevel.Info, "netshProc output Privacy:" + outLine.Data);
            }
        }

        /// <summary>
        /// Same pattern, for the set-address command.
        /// </summary>
        private static void NetshProcIpAddrOutputHandler(Object sendingProcess,
            DataReceivedEventArgs outLine)
        {
            logger.Log(TraceLevel.Info, "NetshProcIpAddrOutputHandler");
            if(outLine.Data != null)
            {
                logger.Log(TraceLevel.Info, "netshProc output IPAddress:" + outLine.Data);
            }
        }

        public bool ConvertToString(IL0NetworkAdapterConfigData configData, out string serialized)
        {
            serialized = null;

            if (!CheckLinked("ConvertToString"))
            {
                return false;
            }

            if (configData == null) throw new ArgumentNullException("configData");

            StringBuilder data;
            bool result;

            try
            {
                // 800 is only the initial capacity; the builder grows as needed.
                data = new StringBuilder(800);

                data.AppendFormat("DEVID;{0}{1}",
                                  configData.DeviceId, Environment.NewLine);

                data.AppendFormat("ADAPTERID;{0}{1}",
                                  configData.NetworkAdapterId.ToString(), Environment.NewLine);

                data.AppendFormat("IP;{0};{1}{2}",
                                  configData.UseManualIpAddress.ToString(), configData.IpAddress, Environment.NewLine);

                data.AppendFormat("IP6;{0};{1}{2}",
                                  configData.UseManualIpAddressV6.ToString(), configData.IpAddressV6, Environment.NewLine);

                data.AppendFormat("DNS;{0};{1};{2}{3}",
                                  configData.UseManualDns.ToString(),
                                  configData.PrimaryDns,
                                  configData.SecondaryDns,
                                  Environment.NewLine
                    );

                data.AppendFormat("DNS6;{0};{1};{2}{3}",
                                  configData.UseManualDnsV6.ToString(),
                                  configData.PrimaryDnsV6,
                                  configData.SecondaryDnsV6,
                                  Environment.NewLine
                    );

                data.AppendFormat("WINS;{0};{1};{2}",
                                  configData.UseManualWins.ToString(),
                                  configData.PrimaryWins,
                                  configData.SecondaryWins
                    );

                serialized = data.ToString();
                result = true;
            }
            catch (Exception ex)
            {
                LogException(ex);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Splits serialized into non-empty lines and each line at ';', then fills a new
        /// NetworkAdapterConfigData from the tags it recognises; fields not mentioned keep their
        /// defaults. Lines with fewer than two tokens, unknown tags and tagged lines with too few
        /// fields are skipped, and a repeated tag overwrites the earlier value. A malformed Guid or
        /// boolean throws inside the try, so the method logs it, returns false and leaves
        /// configData null.
        /// </summary>
        public bool ConvertFromString(string serialized, out IL0NetworkAdapterConfigData configData)
        {
            configData = null;

            if (!CheckLinked("ConvertFromString"))
            {
                return false;
            }

            if (serialized == null) throw new ArgumentNullException("serialized");

            string[] data;
            int count;
            NetworkAdapterConfigData sanitizedConfigData;
            string[] token;
            int tokenLength;

            bool result;

            try
            {
                // Only Environment.NewLine exactly as ConvertToString writes it separates lines;
                // other line endings are not split on.
                data = serialized.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

                count = data.Length;

                // Reached for an empty string or one made only of line breaks; this path returns
                // false without logging.
                if (count < 1)
                {
                    return false;
                }

                sanitizedConfigData = new NetworkAdapterConfigData();

                foreach (string item in data)
                {
                    if (item == null)
                    {
                        continue;
                    }

                    token = item.Split(new[] { ';' });

                    tokenLength = token.Length;

                    if (tokenLength < 2)
                    {
                        continue;
                    }

                    switch (token[0])
                    {
                        case "DEVID":
                            sanitizedConfigData.DeviceId = token[1];
                            break;
                        case "ADAPTERID":
                            // A malformed Guid throws FormatException, which the catch below turns
                            // into a false result.
                            sanitizedConfigData.NetworkAdapterId = new Guid(token[1]);
                            break;
                        case "IP":
                            // IP and IP6 need three tokens (tag, flag, address), while DNS, DNS6
                            // and WINS need four. Convert.ToBoolean accepts "True" or "False" in
                            // any letter case and throws on any other text.
                            if (tokenLength > 2)
                            {
                                sanitizedConfigData.UseManualIpAddress = Convert.ToBoolean(token[1]);
                                sanitizedConfigData.IpAddress = token[2];
                            }
                            break;
                        case "IP6":
                            if (tokenLength > 2)
                            {
                                sanitizedConfigData.UseManualIpAddressV6 = Convert.ToBoolean(token[1]);
                                sanitizedConfigData.IpAddressV6 = token[2];
                            }
                            break;
                        case "DNS":
                            if (tokenLength > 3)
                            {
                                sanitizedConfigData.UseManualDns = Convert.ToBoolean(token[1]);
                                sanitizedConfigData.PrimaryDns = token[2];
                                sanitizedConfigData.SecondaryDns = token[3];
                            }
                            break;
                        case "DNS6":
                            if (tokenLength > 3)
                            {
                                sanitizedConfigData.UseManualDnsV6 = Convert.ToBoolean(token[1]);
                                sanitizedConfigData.PrimaryDnsV6 = token[2];
                                sanitizedConfigData.SecondaryDnsV6 = token[3];
                            }
                            break;
                        case "WINS":
                            if (tokenLength > 3)
                            {
                                sanitizedConfigData.UseManualWins = Convert.ToBoolean(token[1]);
                                sanitizedConfigData.PrimaryWins = token[2];
                                sanitizedConfigData.SecondaryWins = token[3];
                            }
                            break;
                    }
                }

                configData = sanitizedConfigData;
                result = true;
            }
            catch (Exception ex)
            {
                LogException(ex);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Must be called once before any public method does work. A second call throws
        /// InvalidOperationException even with the same handler, and a null handler throws
        /// ArgumentNullException without changing state. The already-linked test runs first, so a
        /// second call with null reports "already linked".
        /// </summary>
        internal void LinkToObjects(IL0WmiHandler wmiHandler)
        {
            lock (linkedLock)
            {
                if (linked || this.wmiHandler != null)
                {
                    throw new InvalidOperationException("already linked");
                }
                if (wmiHandler == null) throw new ArgumentNullException("wmiHandler");
                this.wmiHandler = wmiHandler;
                linked = true;
            }
            LogMessage(TraceLevel.Info, "module linked");
        }

        /// <summary>
        /// Logs an error naming the calling method when not linked; each public method uses this as
        /// its gate before touching wmiHandler.
        /// </summary>
        private bool CheckLinked(string functionName)
        {
            if (!Linked)
            {
                LogMessage(TraceLevel.Error, "{0}: not linked yet", functionName);
                return false;
            }
            return true;
        }

        private static void LogMessage(TraceLevel level, string lyric)
        {
            logger.Log(level, lyric);
        }

        private static void LogMessage(TraceLevel level, string lyric, params object[] args)
        {
            logger.Log(level, lyric, args);
        }

        private static void LogException(Exception ex)
        {
            logger.Log(TraceLevel.Error, ex);
        }

        /// <summary>
        /// Leaves the handler unlinked, so LinkToObjects must follow before any method does work.
        /// </summary>
        internal NetworkAdapterConfigHandler()
        {
            linked = false;
            linkedLock = new object();
            wmiHandler = null;
            LogMessage(TraceLevel.Info, "module created");
        }
    }
}
