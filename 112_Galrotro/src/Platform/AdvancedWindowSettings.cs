/*
 * Holds advanced window options for XML serialization: a close-hides flag written as an attribute
 * and two nested view settings written as child elements; ToString prints all three, one per line.
 */
using System;
using System.Xml.Serialization;

namespace Galrotro.Platform
{
    [Serializable]
    public class AdvancedWindowSettings
    {
        [XmlAttribute("CaptionCloseHides")]
        public bool CaptionCloseHides { get; set; }

        [XmlElementAttribute("StatusView")]
        public StatusViewSettings StatusViewSettings { get; set; }

        [XmlElementAttribute("PrioritiesView")]
        public PrioritiesViewSettings PrioritiesViewSettings { get; set; }

        public AdvancedWindowSettings()
        {
            this.CaptionCloseHides = false;
            // Both nested settings start non-null, so a deserialized object that lacks either
            // element keeps these defaults.
            this.StatusViewSettings = new StatusViewSettings();
            this.PrioritiesViewSettings = new PrioritiesViewSettings();
        }

        public override string ToString()
        {
            return 
                " AdvancedWindowSettings CaptionCloseHides= "
                + Galrotro.Common.FormatHandler.TF(this.CaptionCloseHides)
                + Environment.NewLine
                + this.StatusViewSettings
                + Environment.NewLine
                + this.PrioritiesViewSettings
                ;
        }
    }
}
