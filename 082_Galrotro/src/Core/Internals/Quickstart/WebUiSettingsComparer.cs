namespace Galrotro.Core.Internals.Quickstart
{
    using System;
    using Galrotro.Base.Contracts;

    /// <summary>
    /// Compares two <see cref="IL0DeviceExtraInformationWebUi"/> instances.
    /// </summary>
    internal class WebUiSettingsComparer
    {
        #region Internal Functions

        /// <summary>
        /// Compares the specified instances for equality.
        /// </summary>
        /// <param name="x">Instance to check for.</param>
        /// <param name="y">Instance to check against.</param>
        /// <returns>
        /// SIGN CHARACTER DESCRIPTION
        /// -1   Less               The value of x is less than the value of y. 
        /// 0   Equal              The value of x is equal to the value of y. 
        /// 1   Greater than    The value of x is greater than the value of y. 
        /// </returns>
        internal int Compare(IL0DeviceExtraInformationWebUi x, IL0DeviceExtraInformationWebUi y)
        {
            // Only equality is reliable here: two unequal non-null instances always give 1, never
            // -1, so this cannot be used to sort.
            if (x == null && y == null)
            {
                return 0;
            }
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }
            // Equal means equal as defined by the instance's own Equals.
            if (x.Equals(y))
            {
                return 0;
            }

            return 1;
        }
        #endregion
    }
}
