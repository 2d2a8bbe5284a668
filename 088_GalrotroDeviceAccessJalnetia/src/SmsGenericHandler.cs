using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Jalnetia
{
    /// <summary>
    /// Keeps the received messages per device, joins the parts of multi-part messages, and builds
    /// the outgoing message wrappers through SmsGenericFactory.
    /// </summary>
    internal class SmsGenericHandler
    {
        private readonly Logger logger;
        private readonly object smsLock;

        /// <summary>
        /// Received messages per device; a multi-part message is held by its first part.
        /// </summary>
        private readonly Dictionary<string, List<ISmsGenericIn>> receivedSms;

        /// <summary>
        /// Parts of multi-part messages that are not complete yet, per device and cluster id.
        /// </summary>
        private readonly Dictionary<string, List<SmsGenericPduIn>> pendingParts;

        internal SmsGenericHandler()
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GSM, "JalnetiaClient");
            smsLock = new object();
            receivedSms = new Dictionary<string, List<ISmsGenericIn>>();
            pendingParts = new Dictionary<string, List<SmsGenericPduIn>>();
        }

        /// <summary>
        /// Builds the outgoing message; pdu chooses the encoded or the plain-text form.
        /// </summary>
        internal ISmsGenericOut GetSmsOut(bool pdu, string smsc, string recipient, string messageText, L1SmsMessageClass msgClass)
        {
            return SmsGenericFactory.GetSmsOut(pdu, smsc, recipient, messageText, msgClass);
        }

        /// <summary>
        /// Stores one received message of device, read from the device storage at index. The same
        /// data at the same index is stored once; a part of a multi-part message is held back
        /// until all its parts have arrived.
        /// </summary>
        internal void AddPdu(bool pdu, string device, string encodedData, SmsGenericStatus status, int index)
        {
            ISmsGenericIn smsIn = SmsGenericFactory.GetSmsIn(pdu, encodedData, status, index);

            lock (smsLock)
            {
                List<ISmsGenericIn> deviceSms = GetDeviceList(receivedSms, device);

                foreach (ISmsGenericIn stored in deviceSms)
                {
                    List<int> indexes = new List<int>();
                    stored.GetDeviceIndexes(indexes);
                    if (indexes.Contains(index) && (stored.PduData == encodedData))
                    {
                        logger.Log(TraceLevel.Verbose, "SmsGenericHandler.AddPdu: index {0} already stored", index);
                        return;
                    }
                }

                // A storage index that is used again belongs to a new message.
                deviceSms.RemoveAll(stored => (stored.DeviceIndex == index));

                SmsGenericPduIn part = smsIn as SmsGenericPduIn;
                if ((part == null) || (part.EmsCount < 2))
                {
                    deviceSms.Add(smsIn);
                    return;
                }

                string clusterKey = string.Format("{0}|{1}|{2}", device, part.SenderNumber, part.EmsClusterId);
                List<SmsGenericPduIn> parts = GetDeviceList(pendingParts, clusterKey);
                parts.RemoveAll(stored => (stored.EmsIndex == part.EmsIndex));
                parts.Add(part);

                if (parts.Count < part.EmsCount)
                {
                    logger.Log(TraceLevel.Verbose, "SmsGenericHandler.AddPdu: part {0} of {1} stored", part.EmsIndex, part.EmsCount);
                    return;
                }

                // All parts are there: the first part answers for the whole message.
                parts.Sort((left, right) => left.EmsIndex.CompareTo(right.EmsIndex));
                ISmsGenericIn[] cluster = parts.ToArray();
                parts[0].SetEmsCluster(cluster);
                deviceSms.Add(parts[0]);
                pendingParts.Remove(clusterKey);
            }
        }

        /// <summary>
        /// Returns the stored messages of device that match attribute. New returns the new messages
        /// not handed out before and marks them delivered; Index returns the message stored at
        /// index.
        /// </summary>
        internal ReadOnlyCollection<IL1ReceivedSmsInfo> GetSmsMsgs(string device, SmsGenericAttribute attribute, uint index)
        {
            List<IL1ReceivedSmsInfo> result = new List<IL1ReceivedSmsInfo>();

            lock (smsLock)
            {
                List<ISmsGenericIn> deviceSms = GetDeviceList(receivedSms, device);

                foreach (ISmsGenericIn smsIn in deviceSms)
                {
                    bool matches;
                    switch (attribute)
                    {
                        case SmsGenericAttribute.All:
                            matches = true;
                            break;
                        case SmsGenericAttribute.Index:
                            matches = (smsIn.DeviceIndex == index);
                            break;
                        case SmsGenericAttribute.New:
                            matches = (smsIn.Status == SmsGenericStatus.New) && !smsIn.Delivered;
                            break;
                        case SmsGenericAttribute.Old:
                            matches = (smsIn.Status == SmsGenericStatus.Old);
                            break;
                        case SmsGenericAttribute.Sent:
                            matches = (smsIn.Status == SmsGenericStatus.Sent);
                            break;
                        case SmsGenericAttribute.Draft:
                            matches = (smsIn.Status == SmsGenericStatus.Draft);
                            break;
                        default:
                            matches = false;
                            break;
                    }

                    if (!matches)
                    {
                        continue;
                    }

                    if (attribute == SmsGenericAttribute.New)
                    {
                        smsIn.Delivered = true;
                    }

                    result.Add(smsIn);
                }
            }

            return new ReadOnlyCollection<IL1ReceivedSmsInfo>(result);
        }

        private static List<T> GetDeviceList<T>(Dictionary<string, List<T>> table, string key)
        {
            List<T> list;
            if (!table.TryGetValue(key, out list))
            {
                list = new List<T>();
                table[key] = list;
            }

            return list;
        }
    }
}
