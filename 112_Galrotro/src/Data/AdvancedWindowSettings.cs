// AdvWindowSettings.cs

namespace Galrotro.Data {
#region Using

using System;
using System.Xml.Serialization;
using Galrotro.Common;

#endregion 
    /// <summary> Advanced Settings </summary>
	[Serializable] public class AdvancedWindowSettings {
        /// <summary> Close does not close, but hides, so that tray applet still runs in background </summary>
        [XmlAttribute("CaptionCloseHides")]
        public bool CaptionCloseHides {
			get; set; }

        /// <summary> Status view </summary>
	    [XmlElement("StatusView")]
        public StatusViewSettings StatusViewSettings { get; set; }

        /// <summary> Priorities view </summary>
	    [XmlElement("PrioritiesView")]
        public PrioritiesViewSettings PrioritiesViewSettings { get; set; }

        /// <summary> Default constructor </summary>
		public AdvancedWindowSettings() {
			// Default values
			CaptionCloseHides = false;
		    StatusViewSettings = new StatusViewSettings();
		    PrioritiesViewSettings = new PrioritiesViewSettings();
		}

        /// <summary> Returns current values </summary> 
        public override string ToString() {
            // The nested settings are appended through their own ToString; if they are null,
            // string concatenation turns them into empty text.
            return " AdvancedWindowSettings CaptionCloseHides= " + FormatHandler.TF(CaptionCloseHides) + Environment.NewLine
                + StatusViewSettings + Environment.NewLine
                + PrioritiesViewSettings;
		}
	}
}
