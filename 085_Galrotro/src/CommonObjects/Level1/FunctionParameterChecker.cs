/*
 * Argument guards run before an SDK request is dispatched. Each method either returns normally or
 * throws, so callers run them after logging and before handing work to another thread. String
 * guards reject both null and empty text, and object guards reject null. Composite guards also
 * check one required member of the object. Nothing is stored between calls, so the guards can run
 * from any thread and in any order.
 */
namespace CommonObjects.Level1
{
    using System.Collections.Generic;

    using Galrotro.Jalnetia.Contracts;

    internal static class FunctionParameterChecker
    {
        /// <summary>
        /// A null state is refused with ArgumentNullException before any work is dispatched for the
        /// request.
        /// </summary>
        internal static void CheckState(object state)
        {
            if (null == state)
            {
                throw new System.ArgumentNullException("state");
            }
        }

        internal static void CheckDeviceInstanceId(string deviceInstanceId)
        {
            // string.IsNullOrEmpty treats null and "" alike, but whitespace is not empty, so an id
            // such as " " passes this and the other string guards.
            if (string.IsNullOrEmpty(deviceInstanceId))
            {
                throw new System.ArgumentException("deviceInstanceId is null or empty");
            }
        }

        internal static void CheckApn(string apn)
        {
            if (string.IsNullOrEmpty(apn))
            {
                throw new System.ArgumentException("apn is null or empty");
            }
        }

        internal static void CheckProfile(IJalnetiaProfile profile)
        {
            // The || short-circuits, so Apn is read only when profile is non-null. Both failures
            // raise the same ArgumentException rather than ArgumentNullException.
            if (null == profile || string.IsNullOrEmpty(profile.Apn))
            {
                throw new System.ArgumentException("profile is null / profile.Apn is null or empty");
            }
        }

        internal static void CheckPlmn(string plmn)
        {
        }

        internal static void CheckRatPreference(JalnetiaRadioAccessPreference ratPreference)
        {
        }

        internal static void CheckEnable(bool enable)
        {
        }

        internal static void CheckAtCommand(string atCommand)
        {
            if (string.IsNullOrEmpty(atCommand))
            {
                throw new System.ArgumentException("atCommand is null or empty");
            }
        }

        internal static void CheckUssdCommand(string ussdCommand)
        {
            if (string.IsNullOrEmpty(ussdCommand))
            {
                throw new System.ArgumentException("ussdCommand is null or empty");
            }
        }

        internal static void CheckPin(string pin)
        {
            if (string.IsNullOrEmpty(pin))
            {
                throw new System.ArgumentException("pin is null or empty");
            }
        }

        internal static void CheckPuk(string puk)
        {
            if (string.IsNullOrEmpty(puk))
            {
                throw new System.ArgumentException("puk is null or empty");
            }
        }

        internal static void CheckRequest(bool request)
        {
        }

        internal static void CheckSmsIndex(int index)
        {
        }

        internal static void CheckSmsAttribute(JalnetiaSmsAttribute attribute)
        {
        }

        internal static void CheckOutgoingSms(IJalnetiaOutgoingSms outgoingSms)
        {
            // As with profiles, PduString is read only for a non-null message, and a missing
            // message or an empty PDU both give one ArgumentException.
            if (null == outgoingSms || string.IsNullOrEmpty(outgoingSms.PduString))
            {
                throw new System.ArgumentException("outgoingSms is null / outgoingSms.PduString is null or empty");
            }
        }

        internal static void CheckServiceCenterAddress(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                throw new System.ArgumentException("address is null or empty");
            }
        }

        internal static void CheckSmsStorage(JalnetiaSmsStorage storage)
        {
        }

        internal static void CheckSelectionMode(JalnetiaOperatorSelectionMode mode)
        {
        }

        internal static void CheckPhonebookStorage(JalnetiaPhonebookStorage storage)
        {
        }

        internal static void CheckPhonebookEntries(IList<IJalnetiaPhonebookEntry> entries)
        {
            if (null == entries)
            {
                throw new System.ArgumentNullException("entries");
            }

            // An empty list passes. The loop stops at the first null element and names its
            // position, so a list whose third item is null fails with "entries[2] is null".
            for (int i = 0; i < entries.Count; i++)
            {
                if (null == entries[i])
                {
                    throw new System.ArgumentException(string.Format(@"entries[{0}] is null", i));
                }
            }
        }

        internal static void CheckPhonebookRange(string range)
        {
            // Only null is refused here, so an empty range string passes, unlike the other string
            // guards.
            if (null == range)
            {
                throw new System.ArgumentNullException("range");
            }
        }

        internal static void CheckUpdateDifference(double difference)
        {
            // Zero passes and only negative values throw, so -0.5 is refused while 0 is accepted.
            if (difference < 0)
            {
                throw new System.ArgumentNullException("difference");
            }
        }
    }
}
