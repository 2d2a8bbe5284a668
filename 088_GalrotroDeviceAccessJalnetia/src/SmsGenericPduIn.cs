using System;
using System.Collections.Generic;
using System.Text;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Jalnetia
{
    /// <summary>
    /// Encoded incoming message. It can stand alone or be one part of a multi-part cluster, and
    /// when joined it answers for the whole cluster.
    /// </summary>
    internal class SmsGenericPduIn : ISmsGenericIn, IL1ReceivedSmsInfo
    {
        #region Non ISmsGeneric members

        private string messageText;
        private string pduData;
        private string senderNumber;
        private SmsGenericStatus smsStatus;
        private DateTime tpServiceCentreTimeStamp;

        internal int EmsIndex { get; private set; }

        internal int EmsCount { get; private set; }

        internal string EmsClusterId { get; private set; }

        /// <summary>
        /// Function for joining ems server class which holds and manages
        /// EMS_IN instances. Only in case when those are EMS part, if not
        /// joining flow is just normal SmsIn.
        /// </summary>
        /// <param name="emsCluster">EmsServer instance which holds
        /// SmsGenericPduIn instances and defines the concatenation order</param>
        internal void SetEmsCluster(ISmsGenericIn[] emsCluster)
        {
            this.emsCluster = emsCluster;
        }

        /// <summary>
        /// Returns the EmsCluster to its caller, in this case it's more or less
        /// array containing this object.
        /// </summary>
        /// <returns>Array of SmsGenericPduIn in EMS order</returns>
        private ISmsGenericIn[] GetEmsCluster()
        {
            // With no cluster, or an empty one, the message counts as a cluster of one, itself.
            if (emsCluster == null || emsCluster.Length < 1)
            {
                return new ISmsGenericIn[] { this };
            }

            return emsCluster;
        }

        /// <summary>
        /// Actual EMS class which contains all EMS messages in EMS order
        /// </summary>
        private ISmsGenericIn[] emsCluster;

        #endregion

        #region Constructors

        internal SmsGenericPduIn()
        {
            messageText = string.Empty;
            pduData = string.Empty;
            senderNumber = string.Empty;
            Delivered = false;
            EmsCount = 0;
            EmsIndex = 0;
            EmsClusterId = string.Empty;
            Status = SmsGenericStatus.New;
        }

        #endregion

        #region ISmsGeneric members + aditionals

        public string PduData
        {
            get
            {
                // A non-null but empty cluster gives an empty string here, while GetEmsCluster
                // treats it as this part alone.
                if (emsCluster != null)
                {
                    StringBuilder sb = new StringBuilder(160);

                    foreach (ISmsGenericIn itemIn in emsCluster)
                    {
                        sb.Append(ReferenceEquals(itemIn, this) ? pduData : itemIn.PduData);
                    }

                    return sb.ToString();
                }
                else
                {
                    return pduData;
                }
            }
            internal set
            {
                pduData = value;
                PduDecode();
            }
        }

        /// <summary>
        /// Gets the message time stamp.
        /// </summary>
        public DateTime TpServiceCentreTimeStamp
        {
            get
            {
                if (emsCluster != null)
                {
                    // The time and the sender come from the first part, so the cluster must be in
                    // part order and hold at least one entry.
                    return ReferenceEquals(emsCluster[0], this) ? tpServiceCentreTimeStamp : emsCluster[0].TpServiceCentreTimeStamp;
                }
                else
                {
                    return tpServiceCentreTimeStamp;
                }
            }
        }

        /// <summary>
        /// Status report status
        /// </summary>
        public bool Delivered { get; set; }

        public int DeviceIndex { get; internal set; }

        public L1SmsMessageClass MsgClass { get; private set; }

        public void GetDeviceIndexes(IList<int> deviceIndexes)
        {
            if (deviceIndexes == null)
            {
                throw new ArgumentNullException("deviceIndexes");
            }

            deviceIndexes.Clear();
            ISmsGenericIn[] concat = GetEmsCluster();

            foreach (ISmsGenericIn sms in concat)
            {
                deviceIndexes.Add(sms.DeviceIndex);
            }
        }

        #endregion

        #region IL1ReceivedSmsInfo

        public string MessageText
        {
            get
            {
                if (emsCluster != null)
                {
                    StringBuilder sb = new StringBuilder(160);

                    foreach (ISmsGenericIn itemIn in emsCluster)
                    {
                        sb.Append(ReferenceEquals(itemIn, this) ? messageText : itemIn.MessageText);
                    }

                    // The joined text is built on each read; messageText keeps this part's own text.
                    return sb.ToString();
                }

                return messageText;
            }
        }

        public string SenderNumber
        {
            get
            {
                if (emsCluster != null)
                {
                    return ReferenceEquals(emsCluster[0], this) ? senderNumber : emsCluster[0].SenderNumber;
                }

                return senderNumber;

            }
        }

        /// <summary>
        /// Gets the status for the whole ems cluster. If one of the concatenated parts is in "New" state
        /// then status is Status.New, otherwise it is the status of the first part.
        /// </summary>
        public SmsGenericStatus Status
        {
            get
            {
                if (emsCluster != null)
                {
                    // Example: part statuses {Read, New, Read} give New, while {Read, Read} give
                    // the first part's Read.
                    foreach(ISmsGenericIn itemIn in emsCluster)
                    {
                        if((ReferenceEquals(itemIn, this) ? smsStatus : itemIn.Status) == SmsGenericStatus.New)
                        {
                            return SmsGenericStatus.New;
                        }
                    }

                    return ReferenceEquals(emsCluster[0], this) ? smsStatus : emsCluster[0].Status;
                }

                return smsStatus;
            }
            // Only this part's own status is set; with a cluster, the getter reads it as one part's.
            internal set
            {
                smsStatus = value;
            }
        }
        #endregion
        // Here is decoding
        private void PduDecode()
        {
            SmsBaseInfo info = PduDecoder.Decode(pduData);

            messageText = info.Text;

            senderNumber = info.SourceNumber;

            tpServiceCentreTimeStamp = info.ReceivedDate;

            MsgClass = info.MessageClass;

            // The part number, part count and cluster id change only for multi-part messages;
            // otherwise they keep their earlier values.
            if (info.Type == SmsGenericType.EmsReceived)
            {
                EmsCount = info.EmsTotalParts;
                EmsIndex = info.EmsCurrentPart;
                EmsClusterId = info.EmsClusterId;
            }
        }
    }
}
