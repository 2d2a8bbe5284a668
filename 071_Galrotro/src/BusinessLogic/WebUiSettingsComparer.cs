/*
 * Compares two web UI settings objects: nulls sort first, Equals gives 0, and any other pair of
 * non-null settings gives 1 whichever order they are passed in.
 */
using System;
using System.Collections.Generic;
using Galrotro.Data;

namespace Galrotro.BusinessLogic
{
    internal class WebUiSettingsComparer : IComparer<IWebUiSettings>
    {
        #region IComparer<IWebUiSettings> Members

        public int Compare(IWebUiSettings x, IWebUiSettings y)
        {
            if(x == null && y == null)
                return 0;

            if(x == null)
                return -1;

            if(y == null)
                return 1;

            if(x.Equals(y))
                return 0;

            return 1;
        }

        #endregion
    }
}
