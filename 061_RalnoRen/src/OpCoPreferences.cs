/*
 * Defines the shape that XmlSerializer reads from the operator preferences XML. The root
 * OpCoPreferences element holds find, position and interval settings plus a Layers list of Layer
 * elements, each described by attributes and a keyword list.
 */
namespace RalnoRen
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [XmlRoot("OpCoPreferences")]
    public class OpCoPreferences
    {
        #region Constructors

        /// <summary>
        /// These defaults apply to any element the XML omits and to the fallback object the builder
        /// returns on failure; LayersCollection stays null when there is no Layers element.
        /// </summary>
        public OpCoPreferences()
        {
            Longitude = string.Empty;
            LayerRefreshInterval = 60;
            StationaryInterval = 60;
            Latitude = string.Empty;
        }

        #endregion

        #region Properties

        public bool FindEnabled { get; set; }

        public string Latitude { get; set; }

        public string Longitude { get; set; }

        [XmlArray("Layers"), XmlArrayItem("Layer", typeof(Layer))]
        public Layer[] LayersCollection { get; set; }

        public int StationaryInterval { get; set; }

        public int LayerRefreshInterval { get; set; }

        #endregion
    }

    public class Layer
    {
        #region Properties

        [XmlAttribute]
        public string IconId { get; set; }

        [XmlAttribute]
        public string Tooltip { get; set; }

        [XmlAttribute]
        public bool Toggle { get; set; }

        [XmlAttribute]
        public string CategoryId { get; set; }

        /// <summary>
        /// Read from a Keywords element that has one Keyword child per string.
        /// </summary>
        [XmlArray("Keywords"), XmlArrayItem("Keyword", typeof(string))]
        public List<string> Keywords { get; set; }

        #endregion
    }
}
