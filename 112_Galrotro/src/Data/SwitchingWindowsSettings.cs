/*
 * Holds serializable window-switching options as XML attributes: whether switching is on, the
 * switching mode, the startup window and the standard window type. The constructor supplies the
 * defaults, and ToString prints them for logging.
 */
using System;
using Galrotro.LogEngine;
using System.Xml.Serialization;
using Galrotro.Common;

namespace Galrotro.Data
{
    [Serializable]
    public class SwitchingWindowsSettings
    {
        [XmlAttribute("Enabled")]
        public bool Enabled { get; set; }

        [XmlAttribute("SwitchingMode")]
        public SwitchingMode SwitchingMode { get; set; }

        [XmlAttribute("StartupWindow")]
        public StartupWindowType StartupWindow { get; set; }

        [XmlAttribute("StandardWindowType")]
        public StandardWindowType StandardWindowType { get; set; }

        /// <summary>
        /// XmlSerializer runs this constructor first, so these defaults remain for any attribute
        /// missing from the XML.
        /// </summary>
        public SwitchingWindowsSettings()
        {
            Enabled = true;
            SwitchingMode = Galrotro.Data.SwitchingMode.Switch;
            StartupWindow = StartupWindowType.StandardWindow;
            StandardWindowType = Galrotro.Data.StandardWindowType.Normal;
        }

        public override string ToString()
        {
            // Enabled is formatted through FormatHandler.TF, while the enum values print their
            // member names.
            return " SwitchingWindowsSettings" +
                " Enabled=" + FormatHandler.TF(Enabled) +
                " StartupWindow=" + StartupWindow +
                " StandardWindowType=" + StandardWindowType +
                " SwitchingMode=" + SwitchingMode;
        }
    }
}
