/*
 * Groups a warning display flag with separate limits for WWAN and WLAN connections. Both limits
 * get the same defaults except Time, which is 5 for WWAN and 10 for WLAN.
 */
using System;
using System.Xml.Serialization;
using Galrotro.Common;

namespace Galrotro.Data
{
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class Limits
    {
        #region [ constructor ]

        public Limits()
        {
            //Data/Time=0 significa NAO limitado
            WarnDisplay = true;
            WWAN = new Limit() { Data = 512L, Time = 5L, UseData = true, Prevent = TFU.False, StartDay = 1 };
            WLAN = new Limit() { Data = 512L, Time = 10L, UseData = true, Prevent = TFU.False, StartDay = 1 };
        }
        #endregion
        
        #region [ public members ]

        [XmlAttribute("WarnDisplay")] public bool WarnDisplay { get; set; }

        public Limit WWAN { get; set; }

        public Limit WLAN { get; set; }

        override public string ToString(){
            // Assumes WWAN and WLAN are non-null; a null assigned to either makes this call throw.
            return " Warn=" + FormatHandler.TF(this.WarnDisplay) + ";WWAN=" + WWAN.ToString() + Environment.NewLine + 
                   " WLAN=" + WLAN.ToString();
        }

        #endregion
    }    
}
