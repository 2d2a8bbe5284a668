/*
 * Maps each network state the tray can show to an icon from the Images resources, as one static
 * read-only property per state with no logic of its own. Mobile broadband (WWan) and WLAN each
 * have a disabled icon plus six signal levels, every level in a plain and a CONN form; LAN has a
 * disabled icon and three link speeds. Callers pick the property for a state, so renaming or
 * removing one means changing the matching resource and every caller together.
 */
using Galrotro.Resources;

namespace Galrotro.View.Notification
{
    using System.Drawing;

    using Galrotro.CommonDialogs;

    /// <summary>
    /// Level names differ from the resource names: Excellent maps to excellent, Nice to very_good,
    /// Strong to good, Weak to poor, Poor to very_poor and No_signal to none.
    /// </summary>
    internal static class OverlayResources
    {
        // indicates network coverage directly
        public static Icon WWanDisabled
        {
            get
            {
                return Images.mobile_disabled; 
            }
        }
        /// <summary>
        /// A CONN suffix selects the resource with connected in its name, at the same level as the
        /// plain property that follows it.
        /// </summary>
        public static Icon WWanExcellentCONN
        {
            get
            {
                return Images.mobile_connected_excellent;
            }
        }
        public static Icon WWanExcellent 
        {
            get 
            {
                return Images.mobile_excellent; 
            }
        }
        public static Icon WWanNiceCONN
        {
            get
            {
                return Images.mobile_connected_very_good;
            }
        }

        public static Icon WWanNice 
        {
            get 
            {
                return Images.mobile_very_good;
            }
        }

        public static Icon WWanStrongCONN
        {
            get
            {
                return Images.mobile_connected_good;
            }
        }

        public static Icon WWanStrong
        {
            get 
            {
                return Images.mobile_good;
            }
        }

        public static Icon WWanWeakCONN
        {
            get
            {
                return Images.mobile_connected_poor;
            }
        }

        public static Icon WWanWeak 
        {
            get 
            {
                return Images.mobile_poor;
            }
        }

        public static Icon WWanPoorCONN
        {
            get
            {
                return Images.mobile_connected_very_poor;
            }
        }

        /// <summary>
        /// Poor is the weakest level that still has a signal; it maps to very_poor, one step below
        /// Weak.
        /// </summary>
        public static Icon WWanPoor 
        {
            get 
            {
                return Images.mobile_very_poor;
            }
        }

        /// <summary>
        /// No_signal is declared before its CONN form, the reverse of the other levels, but both
        /// map to the none resources.
        /// </summary>
        public static Icon WWanNo_signal 
        {
            get 
            {
                return Images.mobile_none;
            }
        }

        public static Icon WWanNo_signalCONN
        {
            get
            {
                return Images.mobile_connected_none;
            }
        }

        // indicates network coverage directly
        public static Icon WlanDisabled
        {
            get
            {
                return Images.WLAN_disabled;
            }
        }

        /// <summary>
        /// The WLAN group repeats the WWan pattern level for level, drawing from the WLAN_
        /// resources instead of mobile_.
        /// </summary>
        public static Icon WlanExcellentCONN
        {
            get
            {
                return Images.WLAN_connected_excellent;
            }
        }

        public static Icon WlanExcellent
        {
            get
            {
                return Images.WLAN_excellent;
            }
        }

        public static Icon WlanNiceCONN 
        {
            get 
            {
                return Images.WLAN_connected_very_good;
            }
        }

        public static Icon WlanNice
        {
            get 
            {
                return Images.WLAN_very_good;
            }
        }

        public static Icon WlanStrongCONN 
        {
            get 
            {
                return Images.WLAN_connected_good;
            }
        }

        public static Icon WlanStrong 
        {
            get 
            {
                return Images.WLAN_good;
            }
        }

        public static Icon WlanWeakCONN 
        {
            get 
            {
                return Images.WLAN_connected_poor;
            }
        }

        public static Icon WlanWeak
        {
            get 
            {
                return Images.WLAN_poor;
            }
        }

        /// <summary>
        /// This getter returns the connected very-poor image.
        /// </summary>
        public static Icon WlanPoorCONN 
        {
            get 
            {
                return Images.WLAN_connected_very_poor;
            }
        }

        public static Icon WlanPoor 
        {
            get 
            {
                return Images.WLAN_very_poor;
            }
        }

        public static Icon WlanNo_signal 
        {
            get 
            {
                return Images.WLAN_none;
            }
        }

        public static Icon WlanNo_signalCONN 
        {
            get 
            {
                return Images.WLAN_connected_none;
            }
        }

        /// <summary>
        /// LAN icons carry no signal level: the three speed properties all return connected images
        /// named by link speed, 10, 100 and 1000.
        /// </summary>
        public static Icon LAN10 
        {
            get 
            {
                return Images.LAN_connected_10MB;
            }
        }

        public static Icon LAN100 
        {
            get 
            {
                return Images.LAN_connected_100MB;
            }
        }
        public static Icon LAN1000 
        {
            get 
            {
                return Images.LAN_connected_1000MB;
            }
        }

        /// <summary>
        /// LanDisabled is the only LAN icon without connected in its resource name.
        /// </summary>
        public static Icon LanDisabled 
        {
            get 
            {
                return Images.LAN_disabled;
            }
        }
    }
}
