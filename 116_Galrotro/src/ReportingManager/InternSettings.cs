/*
 * Holds the serializable settings of a reporting document: XML attributes for schema version,
 * validation flag and a hash value, plus a list of name/value properties written as Property
 * elements. Four named properties are read through non-serialized accessors, which look up a
 * one-letter name and add an empty entry when it is missing, so reading one can grow the list.
 */
namespace Galrotro.ReportingManager
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public sealed class InternSettings
    {
        /// <summary>
        /// These one-letter values are stored as the Name attribute, so changing one means
        /// properties already saved under the old name are no longer found.
        /// </summary>
        private const String Index = "I";
        private const String Created = "C";
        private const String Errors = "E";
        private const String ReportingInfoType = "R";

        private String xsdVersion;
        private Boolean validated;
        private Int32 hashCalc;
        private List<Prop> props;

        [XmlAttribute("XSDVersion")]
        public String XsdVersion
        {
            get { return this.xsdVersion; }
            set { this.xsdVersion = value; }
        }

        [XmlAttribute("Validated")]
        public Boolean Validated
        {
            get { return this.validated; }
            set { this.validated = value; }
        }

        [XmlAttribute("HashCalc")]
        public Int32 HashCalc
        {
            get { return (hashCalc); }
            set { hashCalc = value; }
        }

        [XmlElement("Property", typeof(Prop))]
        public List<Prop> Props
        {
            get { return (props); }
            set { props = value; }
        }

        [XmlIgnore]
        internal Prop PropCreated
        {
            get { return (SelectProperty(Created)); }
        }

        [XmlIgnore]
        internal Prop PropIndex
        {
            get { return (SelectProperty(Index)); }
        }

        [XmlIgnore]
        internal Prop PropError
        {
            get { return (SelectProperty(Errors)); }
        }

        [XmlIgnore]
        internal Prop PropReportingInfoType
        {
            get { return( SelectProperty(ReportingInfoType)); }
        }

        /// <summary>
        /// Linear search that returns the first match, so a later duplicate name is never returned.
        /// On a miss it adds a Prop with an empty value, so callers never get null. This relies on
        /// props not being null, which holds after the constructor unless the Props setter assigns
        /// null.
        /// </summary>
        Prop SelectProperty(String name)
        {
            foreach (Prop prop in props)
            {
                if (prop.Name == name) return(prop);
            }
            Prop aux = new Prop();
            aux.Name = name;
            aux.Val = String.Empty;
            props.Add(aux);
            return (aux);
        }

        public InternSettings()
        {
            // Validated keeps its default of false.
            xsdVersion = "2.1";
            this.hashCalc = 0;
            props = new List<Prop>();
        }

        public override String ToString()
        {
            String aux = String.Empty;
            foreach (Prop prop in props)
            {
                aux += " >" + prop + Environment.NewLine;
            }
            return (" V=" + xsdVersion + ";V=" + validated + aux + "HC=" + hashCalc);
        }
    }

    /// <summary>
    /// Name/value pair serialized as two attributes; both start as empty strings rather than null.
    /// </summary>
    public sealed class Prop
    {
        public Prop()
        {
            name = String.Empty;
            val = String.Empty;
        }

        private String name;
        private String val;

        [XmlAttribute("Name")]
        public String Name
        {
            get { return (name); }
            set { name = value; }
        }

        [XmlAttribute("Value")]
        public String Val
        {
            get { return (val); }
            set { val = value; }
        }

        public override String ToString()
        {
            return (" N=" + name + "; V=" + val);
        }
    }
}
