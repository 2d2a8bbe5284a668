/*
 * Turns one generic outgoing SMS into a list of per-PDU Jalnetia objects. ConvertToJalnetia walks
 * the message's PduData array and wraps each entry's length and PDU string in a new read-only
 * instance. A null message throws ArgumentNullException and a null PduData throws
 * ArgumentException, so the list that comes back may be empty but is never null.
 */
using System.Collections.Generic;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class JalnetiaOutgoingSms : IJalnetiaOutgoingSms
    {
        internal static List<JalnetiaOutgoingSms> ConvertToJalnetia(ISmsGenericOut outgoingSms)
        {
            List<JalnetiaOutgoingSms> list;

            if(outgoingSms == null)
            {
                throw new System.ArgumentNullException("outgoingSms");
            }

            ISmsGenericPduData[] pduData = outgoingSms.PduData;
            if (pduData == null)
            {
                throw new System.ArgumentException("outgoingSms.PduData is null");
            }

            list = new List<JalnetiaOutgoingSms>();

            foreach (var pdu in pduData)
            {
                // Null entries are skipped rather than rejected, so an array of three with one
                // null entry gives a list of two.
                if (pdu == null)
                {
                    continue;
                }

                var outgoingPdu = new JalnetiaOutgoingSms(pdu.Length, pdu.PduString);
                list.Add(outgoingPdu);
            }

            return list;
        }


        /// <summary>
        /// Private, so instances only come from ConvertToJalnetia.
        /// </summary>
        private JalnetiaOutgoingSms(int length, string pduString)
        {
            this.Length = length;
            this.PduString = pduString;
        }

        public int Length
        {
            get;
            private set;
        }

        public string PduString
        {
            get;
            private set;
        }
    }
}
