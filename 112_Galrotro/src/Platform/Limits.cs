/*
 * Holds usage-limit settings for the WWAN and WLAN links, plus a flag for showing warnings. The
 * class can be serialized, and the ExpandableObjectConverter lets its nested Limit objects expand
 * in property grids. The file also defines an exception that carries an array of parameter
 * strings. That array is kept across serialization under the "param" key.
 */
using System;
using System.Runtime.Serialization;
using Galrotro.LogEngine;
using Microsoft.Win32;
using Galrotro.Data;
using System.ComponentModel;

using System.Xml;

using Galrotro.Common;

namespace Galrotro.Platform
{
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Limits
    {
        /// <summary>
        /// Defaults: both links get a data amount of 512, data-based limiting, Prevent set to
        /// TFU.False and a start day of 1. They differ only in Time, which is 5 for WWAN and 10 for
        /// WLAN.
        /// </summary>
        public Limits()
        {
            WarnDisplay = true;
            WWAN = new Limit();
            WWAN.Data = 512;
            WWAN.Time = 5;
            WWAN.UseData = true;
            WWAN.Prevent = TFU.False;
            WWAN.StartDay = 1;
            WLAN = new Limit();
            WLAN.Data = 512;
            WLAN.Time = 10;
            WLAN.UseData = true;
            WLAN.Prevent = TFU.False;
            WLAN.StartDay = 1;
        }
        public override string ToString()
        {
            // The text spans two lines, with WWAN on the first and WLAN on the second, each taken
            // from Limit.ToString.
            return " Warn=" + Galrotro.Common.FormatHandler.TF(WarnDisplay) + ";WWAN=" + WWAN.ToString() + Environment.NewLine + " WLAN=" + WLAN.ToString();
        }
        /// <summary>
        /// XmlSerializer writes this as an XML attribute named WarnDisplay instead of a child
        /// element.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("WarnDisplay")]
        public bool WarnDisplay
        {
            get;
            set;
        }
        public Limit WWAN
        {
            get;
            set;
        }
        public Limit WLAN
        {
            get;
            set;
        }
    }
    [Serializable()]
    public class MultipleInsertsException : QualaliaException
    {
        public string[] Params
        { get; set; }
        public MultipleInsertsException() { }
        public MultipleInsertsException(string logMessage, Galrotro.Base.Contracts.MessageID id, string[] param)
            : base(logMessage, id)
        {
            Params = param;
        }
        protected MultipleInsertsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads the same "param" key that GetObjectData writes, so both must change together.
            Params = (String[])info.GetValue(@"param", typeof(String[]));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(@"param", Params);
            base.GetObjectData(info, context);

        }
        public override string ToString()
        {
            string paramText = ";Params=";
            // A semicolon follows each parameter, so {"a","b"} gives ";Params=a;b;".
            foreach (string param in Params)
            {
                paramText += param + ";";
            }
            return "OneParamException: " + Params + "; ID=" + Id + ";Msg=" + Message + paramText;
        }
    }
}
