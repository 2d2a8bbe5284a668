/*
 * Compares connection profiles for equality. The list overload checks the counts, then searches
 * the right list for a match to each non-null left entry. Each pair goes to the profile overload,
 * which compares eight fields through a null-aware object helper.
 */
using System;
using System.Collections.Generic;
using CommonObjects.Level0;
using Galrotro.Jalnetia.Contracts;
using Galrotro.Jalnetia.Quickstartsdk.Internal;

namespace Galrotro.Jalnetia.Quickstartsdk
{
    internal static class CommonFunctions
    {
        /// <summary>
        /// Throws ArgumentNullException for a null list. Null entries in left are skipped rather
        /// than matched, and one right entry can satisfy several left entries, so the equal counts
        /// are the only link between the two lists' sizes.
        /// </summary>
        internal static bool AreEqual(IList<Profile> left, IList<Profile> right)
        {
            if (left == null)
            {
                throw new ArgumentNullException("left");
            }

            if (right == null)
            {
                throw new ArgumentNullException("right");
            }

            if (left.Count != right.Count)
            {
                return false;
            }

            foreach (var profile in left)
            {
                if (profile != null)
                {
                    var match = false;

                    foreach (var otherProfile in right)
                    {
                        if (otherProfile != null && AreEqual(profile, otherProfile))
                        {
                            match = true;
                            break;
                        }
                    }

                    if (!match)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        internal static bool AreEqual(IJalnetiaProfile left, IJalnetiaProfile right)
        {
            if (left == null)
            {
                throw new ArgumentNullException("left");
            }

            if (right == null)
            {
                throw new ArgumentNullException("right");
            }

            // Security is compared with ==, and every other field goes through the null-aware
            // helper. Example: Dns2 null on both sides counts as equal, but null on one side and
            // set on the other does not.
            return AreEqual(left.Apn, right.Apn) &&
                    AreEqual(left.Dns1, right.Dns1) &&
                    AreEqual(left.Dns2, right.Dns2) &&
                    AreEqual(left.IpAddress, right.IpAddress) &&
                    AreEqual(left.Password, right.Password) &&
                    left.Security == right.Security &&
                    AreEqual(left.User, right.User) &&
                    AreEqual(left.Wins, right.Wins);
        }

        private static bool AreEqual(object left, object right)
        {
            var leftNull = left == null;
            var rightNull = right == null;

            // Exactly one null side gives false, both null gives true, and otherwise the left
            // value's Equals decides.
            if (leftNull != rightNull)
            {
                return false;
            }

            if (leftNull)
            {
                return true;
            }

            return left.Equals(right);
        }
    }
}
