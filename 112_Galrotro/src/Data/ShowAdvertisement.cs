/*
 * Enumerates four display choices; InStandardAndAdvancedView's value 3 equals InStandardView plus
 * InAdvancedView.
 */
using System.Windows.Forms;
using Galrotro.Base.Contracts;

namespace Galrotro.Data
{
    public enum ShowAdvertisement
        {
        None = 0,
        InStandardView = 1,
        InAdvancedView = 2,
        InStandardAndAdvancedView = 3
        }
    }
