/*
 * Watches modem traffic for a configured incoming-call string and starts the configured voice
 * client when the string appears as a whole word, while every received and sent line goes into a
 * bounded queue. IsVoiceEnabled decides from the current WAN model's settings whether this
 * applies. It also fills the static fields incommingCall, maxEntries and voiceClient, which the
 * handlers that VoiceHandlerAdd attaches to MWan's monitor events rely on. VoiceHandlerRemove
 * detaches them, and ReadVoiceData drains the queue into one CR LF separated string. DataQueue
 * serializes access to its static queue with a single lock.
 */
namespace QUALALIA.ConnectionServices
{
    using System;
    using System.Diagnostics;
    using Galrotro.Base.Contracts;
    using Galrotro.Data;
    using Galrotro.DataAccessor;
    using Galrotro.LogEngine;
    using System.Collections;
    using System.Text;
    using Galrotro.SettingsManager;

    public static class VoiceHandler
    {
        /// <summary>
        /// Prevents a second subscription, and lets IsVoiceEnabled report true without re-reading
        /// settings once handlers are attached.
        /// </summary>
        private static bool isVoiceHandlerAdded;
        /// <summary>
        /// Queue length bound passed to every DataQueue.InsertData call.
        /// </summary>
        private static int maxEntries;
        private static string incommingCall;
        private static QualaliaProgram voiceClient;

        private static InterfaceWrapper.WwanWrapper.MWan MWan
        {
            get
            {
                return ObraTo.MWan;
            }
        }

        private static Logger LG
        {
            get
            {
                return ObraTo.logger;
            }
        }

        /// <summary>
        /// Returns false whenever SingleThreadActor isn't initialized, even if handlers were
        /// already added. Otherwise, before handlers are added, it needs the VoiceClient feature, a
        /// current WAN whose model entry has voice commands, and a ProgramGPRSLiveUploader program
        /// with a path. Any exception gives false.
        /// </summary>
        public static bool IsVoiceEnabled()
        {
            bool vhEnabled = isVoiceHandlerAdded;

            if (!SingleThreadActor.IsInitialized)
            {
                return false;
            }

            try
            {
                if (!vhEnabled && OpcoSettings.Profile.Features.VoiceClient)
                {
                    WAN wan = MisaliaSettings.Profile.Wans.Current;
                    if (wan != null)
                    {
                        DeviceIdentification di = Settings.GetSettings.GetIdentificationEntryByModel(wan.Model);
                        if (di != null && !string.IsNullOrEmpty(di.VoiceCommands))
                        {
                            incommingCall = di.VoiceCommands;

                            maxEntries = di.VoiceBufferSize;
                            // Accepted sizes are 129 to 32768; for example, 100 or 40000 become
                            // 512.
                            if (maxEntries <= 128 || maxEntries > 32768)
                            {
                                maxEntries = 512;
                            }

                            voiceClient = null;
                            // The first program of this type is used.
                            foreach (QualaliaProgram op in OpcoSettings.Profile.OpcoButtons.QualaliaProgramList)
                            {
                                if (op.ProgramType == QualaliaProgram.Type.ProgramGPRSLiveUploader)
                                {
                                    voiceClient = op;
                                    break;
                                }
                            }

                            if (!string.IsNullOrEmpty(voiceClient.Path))
                            {
                                vhEnabled = true;
                            }
                        }
                    }
                }

                if (vhEnabled)
                {
                    LG.Log(TraceLevel.Info, "VoiceHandler: IsVoiceEnabled=true, VoiceClient=" + voiceClient.Path + ", ic=" + incommingCall);
                }
                else
                {
                    LG.Log(TraceLevel.Info, "VoiceHandler: IsVoiceEnabled=false");
                }
            }
            catch (Exception e)
            {
                LG.Log(TraceLevel.Error, "IsVoiceEnabled: " + e);
                vhEnabled = false;
            }

            return vhEnabled;
        }

        /// <summary>
        /// Returns the queue's overflow flag, which is true when lines were dropped since the last
        /// clear. On any exception, content is empty and the result is true; exceptions with id
        /// DWORD0x00000012 take this path without being logged.
        /// </summary>
        internal static bool ReadVoiceData(out string content)
        {
            try
            {
                return DataQueue.Content(out content);
            }
            catch (QualaliaException ve)
            {
                if (ve.Id != MessageID.DWORD0x00000012)
                {
                    LG.Log(TraceLevel.Error, "ReadVoiceData: " + ve);
                }
            }
            catch (Exception e)
            {
                LG.Log(TraceLevel.Error, "ReadVoiceData: " + e);
            }

            content = string.Empty;
            return true;
        }

        internal static void VoiceHandlerAdd()
        {
            // This method is called after a connectionStart has been triggered.
            // Even if the user has chosen voice, we don't want to use it unless
            // the connect works first.
            try
            {
                if (!isVoiceHandlerAdded && IsVoiceEnabled())
                {
                    // Clear any earlier stale entries.
                    DataQueue.ClearData();

                    // Add the event handlers.
                    MWan.DeviceMonitorRx += new EventHandler<InterfaceWrapper.WwanWrapper.DeviceMonitorRxEventArgs>(VoiceFilterRxData);
                    MWan.DeviceMonitorTx += new EventHandler<InterfaceWrapper.WwanWrapper.DeviceMonitorTxEventArgs>(VoiceFilterTxData);

                    isVoiceHandlerAdded = true;

                    LG.Log(TraceLevel.Info, "VoiceHandler: added");
                }
            }
            catch (Exception e)
            {
                LG.Log(TraceLevel.Error, "VoiceHandlerAdd: " + e);
            }
        }

        /// <summary>
        /// Unsubscribing with new delegate instances works because delegates for the same static
        /// method compare equal.
        /// </summary>
        internal static void VoiceHandlerRemove()
        {
            if (isVoiceHandlerAdded)
            {
                isVoiceHandlerAdded = false;

                // Remove the event handlers.
                MWan.DeviceMonitorRx -= new EventHandler<InterfaceWrapper.WwanWrapper.DeviceMonitorRxEventArgs>(VoiceFilterRxData);
                MWan.DeviceMonitorTx -= new EventHandler<InterfaceWrapper.WwanWrapper.DeviceMonitorTxEventArgs>(VoiceFilterTxData);

                LG.Log(TraceLevel.Info, "VoiceHandler: removed");
            }
        }

        /// <summary>
        /// Only the first occurrence is tested. It matches when the characters just before and
        /// after it are not letters or digits, or are the ends of the string. Example with the call
        /// string ABC: xABC and ABC1 don't match, but +ABC followed by CR does. The received line
        /// is queued whether or not it matched.
        /// </summary>
        private static void VoiceFilterRxData(
            object sender,
            InterfaceWrapper.WwanWrapper.DeviceMonitorRxEventArgs e)
        {
            int pos = e.Received.IndexOf(incommingCall);
            if (pos != -1)
            {
                bool match = true;
                if (pos > 0 && Char.IsLetterOrDigit(e.Received[pos - 1]))
                {
                    match = false;
                }
                else
                {
                    pos += incommingCall.Length;
                    if (pos < e.Received.Length && Char.IsLetterOrDigit(e.Received[pos]))
                    {
                        match = false;
                    }
                }

                if (match)
                {
                    try
                    {
                        // A start failure is only logged, so the line is still queued below.
                        voiceClient.Start(MisaliaSettings.Profile);
                        LG.Log(TraceLevel.Info, "VoiceHandler: Client started");
                    }
                    catch (Exception ie)
                    {
                        LG.Log(TraceLevel.Error, "VoiceHandler: " + voiceClient.Path + " start error: " + ie.ToString());
                    }
                }
            }

            DataQueue.InsertData(e.Received, maxEntries);
        }

        private static void VoiceFilterTxData(
            object sender,
            InterfaceWrapper.WwanWrapper.DeviceMonitorTxEventArgs e)
        {
            DataQueue.InsertData(e.Transmitted, maxEntries);
        }
    }

    /// <summary>
    /// Bounded FIFO of monitor lines; capacity tracks the total number of queued characters and
    /// sizes the builder in Content.
    /// </summary>
    internal static class DataQueue
    {
        private static object lockIt = new object();
        private static Queue myQueue = new Queue();
        private static int capacity = 0;
        private static bool overflow = false;

        internal static void InsertData(string data, int maxEntries)
        {
            lock (lockIt)
            {
                myQueue.Enqueue(data);

                capacity += data.Length;

                // Evicting at Count >= maxEntries keeps at most maxEntries - 1 lines: with 512,
                // the 512th insert drops the oldest line and leaves 511.
                if (myQueue.Count >= maxEntries)
                {
                    string first = (string)myQueue.Dequeue();
                    capacity -= first.Length;
                    overflow = true;
                }
            }
        }

        internal static void ClearData()
        {
            lock (lockIt)
            {
                myQueue.Clear();
                capacity = 0;
                overflow = false;
            }
        }

        /// <summary>
        /// Drains and clears the queue in one locked step and returns whether any line had been
        /// dropped since the previous clear. Each line ends with CR LF: OK becomes OK CR LF, and a
        /// line already ending in CR gets only the LF.
        /// </summary>
        internal static bool Content(out string content)
        {
            // Two extra characters per line make room for the added CR and LF.
            StringBuilder sb = new StringBuilder(capacity + myQueue.Count * 2);

            bool wasOverflow;

            lock (lockIt)
            {
                wasOverflow = overflow;

                while (myQueue.Count > 0)
                {
                    string line = (string)myQueue.Dequeue();
                    sb.Append(line);

                    //hack to replace '\r' with '\r\n'
                    if (line[line.Length - 1] != '\r')
                    {
                        sb.Append('\r');
                    }

                    sb.Append('\n');
                }

                // ClearData takes the same lock again, which Monitor allows on the owning thread;
                // it also resets capacity and overflow.
                ClearData();
                content = sb.ToString();
            }

            return wasOverflow;
        }
    }
}
