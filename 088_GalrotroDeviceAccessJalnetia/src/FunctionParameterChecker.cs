/*
 * Validates arguments before the wrapper methods forward a call to the device SDK objects; the
 * USSD wrapper, for example, runs CheckState and CheckUssdCommand before it takes its lock, so bad
 * input fails before any device object is touched. Each check either returns quietly or throws an
 * ArgumentException or ArgumentNullException, and the class holds no state. Several checks accept
 * any value, so callers can invoke one check per parameter in a uniform way even where nothing is
 * enforced.
 */
using System;
using System.Collections.Generic;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.DeviceAccess.Jalnetia
{
    internal static class FunctionParameterChecker
    {
        /// <summary>
        /// The state object is echoed back with the matching event, so a null here is refused up
        /// front rather than surfacing later in the callback.
        /// </summary>
        internal static void CheckState(object state)
        {
            if (state == null)
            {   // denied
                throw new ArgumentNullException("state");
            }
        }
        internal static void CheckDeviceInstanceId(string deviceInstanceId)
        {
            if (string.IsNullOrEmpty(deviceInstanceId))
            {   // denied
                throw new ArgumentException("deviceInstanceId is null or empty");
            }
        }
        internal static void CheckApn(string apn)
        {
            if (string.IsNullOrEmpty(apn))
            {   // denied
                throw new ArgumentException("apn is null or empty");
            }
        }
        /// <summary>
        /// The null test comes first, so the short-circuiting || reads profile.Apn only on a
        /// non-null profile; a profile whose Apn is an empty string is refused just like a missing
        /// profile.
        /// </summary>
        internal static void CheckProfile(IJalnetiaProfile profile)
        {
            if ((profile == null) || string.IsNullOrEmpty(profile.Apn))
            {   // denied
                throw new ArgumentException("profile is null / profile.Apn is null or empty");
            }
        }
        internal static void CheckPlmn(string plmn)
        {   // Accepted!
        }
        internal static void CheckRatPreference(JalnetiaRadioAccessPreference ratPreference)
        {   // Accepted!
        }
        internal static void CheckEnable(bool enable)
        {   // Accepted!
        }
        internal static void CheckAtCommand(string atCommand)
        {
            if (string.IsNullOrEmpty(atCommand))
            {   // denied
                throw new ArgumentException("atCommand is null or empty");
            }
        }
        internal static void CheckCode(string code)
        {   // Accepted!
        }
        internal static void CheckUssdCommand(string ussdCommand)
        {
            if (string.IsNullOrEmpty(ussdCommand))
            {   // denied
                throw new ArgumentException("ussdCommand is null or empty");
            }
        }
        internal static void CheckPin(string pin)
        {
            if (string.IsNullOrEmpty(pin))
            {   // denied
                throw new ArgumentException("pin is null or empty");
            }
        }
        internal static void CheckPuk(string puk)
        {
            if (string.IsNullOrEmpty(puk))
            {   // denied
                throw new ArgumentException("puk is null or empty");
            }
        }
        internal static void CheckRequest(bool request)
        {   // Accepted!
        }
        /// <summary>
        /// Any int passes here, including zero and negative values; no index range is enforced at
        /// this point.
        /// </summary>
        internal static void CheckSmsIndex(int index)
        {   // Accepted!
        }
        internal static void CheckSmsAttribute(JalnetiaSmsAttribute attribute)
        {   // Accepted!
        }
        /// <summary>
        /// Same pattern as CheckProfile: the null test guards the PduString read, and an SMS with
        /// an empty PduString is refused.
        /// </summary>
        internal static void CheckOutgoingSms(IJalnetiaOutgoingSms outgoingSms)
        {
            if ((outgoingSms == null) || string.IsNullOrEmpty(outgoingSms.PduString))
            {   // denied
                throw new ArgumentException("outgoingSms is null / outgoingSms.PduString is null or empty");
            }
        }
        internal static void CheckServiceCenterAddress(string address)
        {
            if (string.IsNullOrEmpty(address))
            {   // denied
                throw new ArgumentException("address is null or empty");
            }
        }
        internal static void CheckSmsStorage(JalnetiaSmsStorage storage)
        {   // Accepted!
        }
        internal static void CheckSelectionMode(JalnetiaOperatorSelectionMode mode)
        {   // Accepted!
        }
        internal static void CheckPhonebookStorage(JalnetiaPhonebookStorage storage)
        {   // Accepted!
        }
        /// <summary>
        /// An empty list passes. Otherwise the entries are scanned in order and the first null one
        /// aborts the scan with its index, e.g. a null at position 2 gives "entries[2] is null".
        /// </summary>
        internal static void CheckPhonebookEntries(IList<IJalnetiaPhonebookEntry> entries)
        {
            if (entries == null)
            {   // denied
                throw new ArgumentNullException("entries");
            }

            int length = entries.Count;
            for (int i = 0; i < length; i++)
            {
                if (entries[i] == null)
                {   // denied
                    throw new ArgumentException(string.Format("entries[{0}] is null", i.ToString()));
                }
            }
        }
        /// <summary>
        /// Only null is refused; unlike the other string checks, an empty string passes.
        /// </summary>
        internal static void CheckPhonebookRange(string range)
        {
            if (range == null)
            {   // denied
                throw new ArgumentNullException("range");
            }
        }
        /// <summary>
        /// Negative values are refused while 0.0 passes; NaN also passes, because NaN &lt; 0.0 is
        /// false.
        /// </summary>
        internal static void CheckUpdateDifference(double difference)
        {
            if (difference < 0.0)
            {   // denied
                throw new ArgumentNullException("difference");
            }
        }
    }
}
