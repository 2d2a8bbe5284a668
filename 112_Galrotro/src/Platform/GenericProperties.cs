/*
 * An XML-serializable list of GenericProperty key/value entries with an optional Default
 * attribute. Lookups by key are linear scans using ordinal string equality, so the first match
 * wins when keys repeat, and Add never checks for an existing key. ReadValue stores a missing key
 * with the supplied default before returning its value, so reading can grow the list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml.Serialization;

namespace Galrotro.Platform
{
    /// <summary>
    /// GenericProperties.
    /// </summary>
    [System.Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class GenericProperties
    {
        /// <summary>
        /// Props.
        /// </summary>
        private List<GenericProperty> props;

        /// <summary>
        /// GenericProperties
        /// </summary>
        public GenericProperties()
        {
            // Starts empty so that Count, the lookups and enumeration work before deserialization
            // fills the list.
            props = new List<GenericProperty>();
            this.Default = null;
        }

        /// <summary>
        /// Default
        /// </summary>
        [XmlAttribute("Default")]
        public string Default { get; set; }

        /// <summary>
        /// Props.
        /// </summary>
        [XmlElement("Prop", typeof(GenericProperty))]
        public List<GenericProperty> Props
        {
            get
            {
                return this.props;
            }

            set
            {
                // The setter accepts null. ToString handles that case, but Count, Exists, the
                // indexers and enumeration then throw NullReferenceException.
                this.props = value;
            }
        }

        /// <summary>
        /// GetEnumerator
        /// </summary>
        /// <returns>Enumerator.</returns>
        public IEnumerator<GenericProperty> GetEnumerator()
        {
            // Iterates the backing list; changing the list during enumeration makes the next step
            // throw InvalidOperationException.
            foreach (GenericProperty prop in this.props)
            {
                yield return prop;
            }
        }

        /// <summary>
        /// Count
        /// </summary>
        [Browsable(false)]
        public int Count
        {
            get
            {
                return this.props.Count;
            }
        }

        /// <summary>
        /// ReadValue
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="defaultValue">DefaultValue.</param>
        /// <returns>Value.</returns>
        public string ReadValue(string key, string defaultValue)
        {
            GenericProperty prop;
            if (!this.Exists(key))
            {
                // A missing key is stored with the default and flagged as runtime; an existing key
                // keeps its stored value and defaultValue is ignored. For example,
                // ReadValue("Port", "80") on an empty list adds Port=80 and returns "80".
                prop = this.Add(key, defaultValue);
            }

            prop = this[key];
            return prop.Val;
        }

        /// <summary>
        /// Item
        /// </summary>
        /// <param name="index">Index.</param>
        /// <returns>GenericProperty.</returns>
        [XmlIgnore]
        public GenericProperty this[int index]
        {
            get
            {
                // Valid indices run from 0 to Count - 1.
                if (index < 0 || index >= this.props.Count)
                {
                    throw new System.ArgumentOutOfRangeException("index");
                }

                return this.props[index];
            }
        }

        /// <summary>
        /// Item
        /// </summary>
        /// <param name="id">Id.</param>
        /// <returns>GenericProperty.</returns>
        [XmlIgnore]
        public GenericProperty this[string id]
        {
            get
            {
                foreach (var prop in this.props)
                {
                    // Returns the first entry whose key matches, or null when none does.
                    if (prop.Key == id)
                    {
                        return prop;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Add
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="val">Val.</param>
        /// <returns>GenericProperty.</returns>
        public GenericProperty Add(string key, string val)
        {
            // Entries created here are marked as runtime and show a - marker in ToString. Entries
            // created by XML deserialization use the parameterless constructor and are not marked.
            GenericProperty prop = new GenericProperty(key, val, true);
            this.props.Add(prop);
            return prop;
        }

        /// <summary>
        /// Exists
        /// </summary>
        /// <param name="key">Key.</param>
        /// <returns>True if exists.</returns>
        public bool Exists(string key)
        {
            foreach (GenericProperty prop in this.props)
            {
                if (prop.Key == key)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ToString.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            string defaultString = "Default=*null* :";
            // An empty Default is reported the same way as null.
            if (this.Default != null && this.Default.Length > 0)
            {
                defaultString = "Default=" + this.Default + ": ";
            }

            if (this.props != null)
            {
                StringBuilder sb = new StringBuilder(100);
                foreach (GenericProperty prop in this.props)
                {
                    sb.AppendLine(prop.ToString());
                }

                // Each property appears on its own line after the default text.
                return defaultString + sb.ToString();
            }
            else
            {
                return "GenericProperties:*null* " + defaultString;
            }
        }
    }
}
