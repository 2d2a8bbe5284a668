using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Galrotro.Platform
{
    /// <summary>
    /// Webservice's parameter: has name-value and type
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class WsParam
    {
        #region Public

        /// <summary>
        /// Parameter's name
        /// </summary>
        [XmlAttribute("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Parameter's type
        /// </summary>
        [XmlAttribute("Type")]
        public WsParamType Type { get; set; }

        /// <summary>
        /// Parameter's value
        /// </summary>
        [XmlAttribute("Value")]
        public string Value { get; set; }

        /// <summary>
        /// Contructor
        /// </summary>
        public WsParam()
        {
            // These defaults apply when XML attributes are absent. A parameter with no Type or
            // Value then maps to an empty string in AddParam2Dic.
            Name = string.Empty;
            Type = WsParamType.String;
            Value = string.Empty;
        }
        #endregion
    }
}
