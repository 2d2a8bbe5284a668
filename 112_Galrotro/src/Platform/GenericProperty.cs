/*
 * A key/value pair serialized as the Key and Val XML attributes. Its IsRuntime flag is kept out of
 * XML and the property grid and only changes the ToString marker.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Galrotro.Platform
{
    /// <summary>
    /// GenericProperty.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class GenericProperty
    {
        /// <summary>
        /// GenericProperty
        /// </summary>
        public GenericProperty() : this(string.Empty, string.Empty, false)
        {
        }

        /// <summary>
        /// GenericProperty
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="val">Val.</param>
        /// <param name="isRuntime">IsRuntime.</param>
        public GenericProperty(string key, string val, bool isRuntime)
        {
            // The parameterless constructor passes empty strings and false, so entries created
            // from XML start as non-runtime.
            Key = key;
            Val = val;
            IsRuntime = isRuntime;
        }

        /// <summary>
        /// Key
        /// </summary>
        [XmlAttribute("Key")]
        public string Key
        {
            get; set;
        }

        /// <summary>
        /// Val
        /// </summary>
        [XmlAttribute("Val")]
        public string Val
        {
            get; set;
        }

        /// <summary>
        /// IsRuntime
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool IsRuntime
        {
            get; set;
        }

        /// <summary>
        /// ToString.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            // Persisted entries are marked with * and runtime entries with -.
            string mark = "* ";
            if (IsRuntime)
            {
                mark = "- ";
            }

            // The key is padded to 22 characters. For example, a runtime entry with key Port and
            // value 80 gives "-  Key=Port", then 18 spaces, then " = 80". A null Key throws here.
            return mark + " Key=" + Key.PadRight(22) + " = " + Val;
        }
    }
}
