/*
 * Holds one usage-limit setting: an amount of data or time, a flag for which of the two applies,
 * warning flags, a prevent option and a start day. The constructor fills in defaults, and
 * XmlSerializer keeps them for any attribute missing from the stored XML.
 */
using System;
using System.Xml.Serialization;
using Galrotro.Common;

namespace Galrotro.Data
{
    /// <summary>
    /// An empty Limit"Data=512;Time=5;UseData=true";
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class Limit
    {
        #region [ constructor ]

        public Limit()
        {
            //Data/Time=0 significa NAO limitado
            StartDay     = 1;
            Prevent      = TFU.False;  //False by default
            UseData      = true;       //Data é a dimensão utilizada nos limites
            Data         = 512L;       //512 KB
            Time         = 5L;         //5 minutos
        }

        #endregion
        
        #region [ public members ]

        [XmlAttribute("Data")    ] public long Data { get; set; }
        [XmlAttribute("Time")    ] public long Time { get; set; }
        [XmlAttribute("UseData") ] public bool UseData { get; set; }
        [XmlAttribute("Prevent") ] public TFU Prevent { get; set; }
        /// <summary>
        /// Not set in the constructor, so both default to false.
        /// </summary>
        [XmlAttribute("WarnBefore") ] public bool WarnBefore { get; set; }
        [XmlAttribute("WarnWhen"  ) ] public bool WarnWhen   { get; set; }
        [XmlAttribute("StartDay") ] public int StartDay { get; set; }          

        override public string ToString(){
            // With the defaults the text starts "  Data=512;Time=5 UseData=" followed by the
            // FormatHandler.TF output. StartDay is appended last with no label.
            return "  Data=" + Data + ";Time=" + Time + " UseData=" +    FormatHandler.TF(this.UseData) + 
                                " Prevent|WarnBefore|When=" + Prevent + "|" + FormatHandler.TF(this.WarnBefore) + "|" + FormatHandler.TF(this.WarnWhen) + 
                               " " + StartDay;
        }

        #endregion
    }    
}
