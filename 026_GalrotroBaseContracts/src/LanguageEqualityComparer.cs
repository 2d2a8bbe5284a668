using System.Collections.Generic;

namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Equality comparer for <see cref="Language" /> objects
    /// </summary>
    public class LanguageEqualityComparer : EqualityComparer<Language>
    {
        /// <summary>
        /// Compares two objects
        /// </summary>
        /// <param name="x">The first object</param>
        /// <param name="y">The second object</param>
        /// <returns>True if they are equal - otherwise false</returns>
        /// <remarks>Uses <see cref="Language.Code" /> to compare</remarks>
        public override bool Equals(Language x, Language y)
        {
            // Two nulls count as equal and a null against a non-null does not, matching the null
            // handling of GetHashCode.
            if (x == null && y == null)
            {
                return true;
            }
            else if (x == null || y == null)
            {
                return false;
            }
            else
            {
                // Only Code is compared, so two languages with different Key or Name but the same
                // Code are treated as duplicates. The comparison is ordinal and case-sensitive.
                return x.Code == y.Code;
            }
        }

        /// <summary>
        /// Gets the hash code of an object
        /// </summary>
        /// <param name="obj">The object</param>
        /// <returns>The hash code</returns>
        /// <remarks>Returns hash code on <see cref="Language.Code" /></remarks>
        public override int GetHashCode(Language obj)
        {
            if (obj != null)
            {
                // Hashes on Code alone so equal objects give equal hashes; a null Code throws
                // here, though the constructor rejects one.
                return obj.Code.GetHashCode();
            }
            else
            {
                // Null maps to 0, which keeps null usable as a key in hashed collections with this
                // comparer.
                return 0;
            }
        }
    }
}
