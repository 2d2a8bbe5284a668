/*
 * Holds one component entry of a conflicting application in a form the XML serializer can read and
 * write: a Process or Service kind, a name, a list of version strings, shutdown and restart
 * actions, and an order number for each action. Each setting lives in one private field that has
 * two views. The typed property is marked XmlIgnore and is meant for code. The string property is
 * what the Serialization reader and writer use. It turns unknown or unparsable text into None or
 * 0, and turns None or 0 back into null so that the XML element is left out.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galrotro.ConflictingApplicationsManager
{
    public sealed class Component
    {
        #region Types

        /// <summary>
        /// XML text is matched case-sensitively against the member names by TypeString, and
        /// anything else falls back to None.
        /// </summary>
        public enum TypeEnum
        {
            None = 0,
            Process = 1,
            Service = 2,
        }

        /// <summary>
        /// None is never written to XML, because ShutdownString returns null for it and for any
        /// value without a case.
        /// </summary>
        public enum ShutdownEnum
        {
            None = 0,
            Kill = 1,
            Close = 2,
            Stop = 3,
            Pause = 4,
        }

        /// <summary>
        /// Same scheme as ShutdownEnum: None and unknown values produce no Restart element.
        /// </summary>
        public enum RestartEnum
        {
            None = 0,
            Start = 1,
            Continue = 2,
        }

        #endregion

        private TypeEnum type;
        private string name;
        private List<string> versions;
        private ShutdownEnum shutdown;
        /// <summary>
        /// 0 means "no order" and is not serialized, so an explicit 0 and a missing SdOrder element
        /// read back the same.
        /// </summary>
        private ushort sdOrder;
        private RestartEnum restart;
        private ushort rsOrder;

        /// <summary>
        /// These are the exact XML spellings; a different case such as "process" does not match and
        /// maps to None.
        /// </summary>
        private const string String_Process = @"Process";
        private const string String_Service = @"Service";
        private const string String_Kill = @"Kill";
        private const string String_Close = @"Close";
        private const string String_Stop = @"Stop";
        private const string String_Pause = @"Pause";
        private const string String_Start = @"Start";
        private const string String_Continue = @"Continue";

        /// <summary>
        /// The defaults equal each string property's "absent" value, so a new Component is written
        /// as an element with only an empty Type attribute and no children.
        /// </summary>
        public Component()
        {
            type = TypeEnum.None;
            name = null;
            versions = new List<string>();
            shutdown = ShutdownEnum.None;
            sdOrder = 0;
            restart = RestartEnum.None;
            rsOrder = 0;
        }

        #region Type

        /// <summary>
        /// The getter returns String.Empty rather than null for None, so the Type attribute is
        /// still written, empty. The setter maps null, different case or any other text to None.
        /// </summary>
        [XmlAttribute(AttributeName = "Type")]
        public string TypeString
        {
            get
            {
                switch (type)
                {
                    case TypeEnum.Process: return String_Process;
                    case TypeEnum.Service: return String_Service;

                }

                return String.Empty;
            }
            set
            {
                switch (value)
                {
                    case String_Process:
                        type = TypeEnum.Process;
                        return;
                    case String_Service:
                        type = TypeEnum.Service;
                        return;
                }

                type = TypeEnum.None;
            }
        }

        [XmlIgnore]
        public TypeEnum Type
        {
            get { return type; }
            set { type = value; }
        }

        #endregion

        #region Name

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        #endregion

        #region Version

        /// <summary>
        /// Each entry becomes its own Version element with no wrapper element. The setter keeps the
        /// given reference, and a null list makes the writer emit no Version elements.
        /// </summary>
        [XmlElement(ElementName = "Version", IsNullable = false)]
        public List<string> Versions
        {
            get { return versions; }
            set { versions = value; }
        }

        #endregion

        #region Shutdown

        [XmlElement(ElementName = "Shutdown")]
        public string ShutdownString
        {
            get
            {
                switch (shutdown)
                {
                    case ShutdownEnum.Kill:
                        return String_Kill;
                    case ShutdownEnum.Close:
                        return String_Close;
                    case ShutdownEnum.Stop:
                        return String_Stop;
                    case ShutdownEnum.Pause:
                        return String_Pause;
                }

                // Returning null for None makes the writer omit the Shutdown element entirely.
                return null;
            }
            set
            {
                switch (value)
                {
                    case String_Kill:
                        shutdown = ShutdownEnum.Kill;
                        return;
                    case String_Close:
                        shutdown = ShutdownEnum.Close;
                        return;
                    case String_Stop:
                        shutdown = ShutdownEnum.Stop;
                        return;
                    case String_Pause:
                        shutdown = ShutdownEnum.Pause;
                        return;
                }

                // Reached for null or unrecognized text, so a bad Shutdown value silently becomes
                // None instead of failing.
                shutdown = ShutdownEnum.None;
            }
        }

        [XmlIgnore]
        public ShutdownEnum Shutdown
        {
            get { return shutdown; }
            set { shutdown = value; }
        }

        #endregion

        #region SdOrder

        [XmlElement(ElementName = "SdOrder")]
        public string SdOrderString
        {
            get
            {
                // 0 doubles as "unset". For example, SdOrder 0 gives null and no element, while
                // SdOrder 3 gives "3".
                if (sdOrder == 0)
                {
                    return null;
                }

                return sdOrder.ToString();
            }

            set
            {
                // TryParse writes straight into the field. Text such as "70000" (above
                // UInt16.MaxValue), "-1", "abc" or null fails and leaves 0, while " 5 " parses to
                // 5.
                if (UInt16.TryParse(value, out sdOrder))
                {
                    return;
                }

                sdOrder = 0;
            }
        }

        [XmlIgnore]
        public UInt16 SdOrder
        {
            get { return sdOrder; }
            set { sdOrder = value; }
        }

        #endregion

        #region Restart

        [XmlElement(ElementName = "Restart")]
        public string RestartString
        {
            get
            {
                switch (restart)
                {
                    case RestartEnum.Start:
                        return String_Start;
                    case RestartEnum.Continue:
                        return String_Continue;
                }

                // Null for None or any unmatched value, so no Restart element is written.
                return null;
            }
            set
            {
                switch (value)
                {
                    case String_Start:
                        restart = RestartEnum.Start;
                        return;
                    case String_Continue:
                        restart = RestartEnum.Continue;
                        return;
                }

                restart = RestartEnum.None;
            }
        }

        [XmlIgnore]
        public RestartEnum Restart
        {
            get { return restart; }
            set { restart = value; }
        }

        #endregion

        #region RsOrder

        [XmlElement(ElementName = "RsOrder")]
        public string RsOrderString
        {
            get
            {
                // Same convention as SdOrderString: 0 means unset and yields no RsOrder element.
                if (rsOrder == 0)
                {
                    return null;
                }

                return rsOrder.ToString();
            }

            set
            {
                // Out-of-range, negative or non-numeric text leaves rsOrder at 0 instead of
                // throwing.
                if (UInt16.TryParse(value, out rsOrder))
                {
                    return;
                }

                rsOrder = 0;
            }
        }

        [XmlIgnore]
        public UInt16 RsOrder
        {
            get { return rsOrder; }
            set { rsOrder = value; }
        }

        #endregion
    }
}
