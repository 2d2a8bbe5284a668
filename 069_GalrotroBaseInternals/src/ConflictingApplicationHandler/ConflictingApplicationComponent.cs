using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.ConflictingApplicationHandler
{
    /// <summary>
    /// .net implementation of the XML element type ConflictingApplicationComponent
    /// </summary>
    internal class ConflictingApplicationComponent : IL0ConflictingApplicationComponent
    {
        #region constants
        private const String StringClose = "Close";
        private const String StringContinue = "Continue";
        private const String StringKill = "Kill";
        private const String StringPause = "Pause";
        private const String StringProcess = "Process";
        private const String StringService = "Service";
        private const String StringStart = "Start";
        private const String StringStop = "Stop";
        /// <summary>
        /// Zero means "no order given"; the order getters omit the element and the setters fall
        /// back to it.
        /// </summary>
        private const Int16 InitialOrderValue = 0;
        #endregion

        /// <summary>
        /// type of conflicting application file, may be Process or Service
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public L0ConflictingApplicationComponentType Type { get; protected set; }

        /// <summary>
        /// type of conflicting application file as String, may be Process or Service
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Type")]
        internal String TypeString
        {
            // A None or unknown Type is written as an empty Type attribute rather than left
            // out.
            get
            {
                switch (Type)
                {
                    case L0ConflictingApplicationComponentType.Process: return StringProcess;
                    case L0ConflictingApplicationComponentType.Service: return StringService;
                    default: return String.Empty;
                }
            }
            set
            {
                // The match is case sensitive, so "process" or "service" becomes None.
                switch (value)
                {
                    case StringProcess:
                        Type = L0ConflictingApplicationComponentType.Process;
                        break;
                    case StringService:
                        Type = L0ConflictingApplicationComponentType.Service;
                        break;
                    default:
                        Type = L0ConflictingApplicationComponentType.None;
                        break;
                }
            }
        }

        /// <summary>
        /// name of conflicting service or process image file
        /// </summary>
        public String Name { get; internal set; }

        /// <summary>
        /// always String values of all versions of conflicting application file
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "Version", IsNullable = false)]
        internal List<String> Versions { get; set; }

        /// <summary>
        /// type of the shutdown mechanism that should be applied
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public L0ConflictingApplicationShutdownType Shutdown { get; protected set; }

        /// <summary>
        /// type of the shutdown mechanism that should be applied as string
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "Shutdown")]
        internal String ShutdownString
        {
            get
            {
                switch (Shutdown)
                {
                    case L0ConflictingApplicationShutdownType.Close: return StringClose;
                    case L0ConflictingApplicationShutdownType.Kill: return StringKill;
                    case L0ConflictingApplicationShutdownType.Pause: return StringPause;
                    case L0ConflictingApplicationShutdownType.Stop: return StringStop;
                    // Returning null makes the serializer leave out the Shutdown element when no
                    // known mechanism is set.
                    default: return null;
                }
            }
            set
            {
                // Any unknown or missing text, including null, maps to None instead of
                // throwing.
                switch (value)
                {
                    case StringClose:
                        Shutdown = L0ConflictingApplicationShutdownType.Close;
                        break;
                    case StringKill:
                        Shutdown = L0ConflictingApplicationShutdownType.Kill;
                        break;
                    case StringPause:
                        Shutdown = L0ConflictingApplicationShutdownType.Pause;
                        break;
                    case StringStop:
                        Shutdown = L0ConflictingApplicationShutdownType.Stop;
                        break;
                    default:
                        Shutdown = L0ConflictingApplicationShutdownType.None;
                        break;
                }
            }
        }
        /// <summary>
        /// optional order for application shutdown sequence
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Int16 ShutdownOrder { get; protected set; }

        /// <summary>
        /// optional order for application shutdown sequence converted to and from tring handling
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "SdOrder")]
        internal String ShutdownOrderString
        {
            get
            {
                // Only positive orders are written; zero or a negative value drops the SdOrder
                // element.
                if (ShutdownOrder > ConflictingApplicationComponent.InitialOrderValue)
                {
                    return ShutdownOrder.ToString();
                }
                return null;
            }
            set
            {
                // remove existing value
                ShutdownOrder = ConflictingApplicationComponent.InitialOrderValue;
                // we need a value greater than 0
                Int16 parsedValue;
                Boolean couldParse = Int16.TryParse(value, out parsedValue);
                // Values that are not numbers, below 1 or above 32767 all end up as zero, so "0",
                // "-3" and "40000" read back as no order.
                if (couldParse && (parsedValue > ConflictingApplicationComponent.InitialOrderValue))
                {
                    ShutdownOrder = parsedValue;
                }
            }
        }

        /// <summary>
        /// type of the restart mechanism that should be applied
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public L0ConflictingApplicationRestartType Restart { get; protected set; }

        /// <summary>
        /// type of the restart mechanism that should be applied as string
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "Restart")]
        internal String RestartString
        {
            get
            {
                switch (Restart)
                {
                    case L0ConflictingApplicationRestartType.Continue: return StringContinue;
                    case L0ConflictingApplicationRestartType.Start: return StringStart;
                    // Returning null leaves out the Restart element when no known mechanism is
                    // set.
                    default: return null;
                }
            }
            set
            {
                // Continue and Start are the only restart values; anything else, including null,
                // becomes None.
                switch (value)
                {
                    case StringContinue:
                        Restart = L0ConflictingApplicationRestartType.Continue;
                        break;
                    case StringStart:
                        Restart = L0ConflictingApplicationRestartType.Start;
                        break;
                    default:
                        Restart = L0ConflictingApplicationRestartType.None;
                        break;
                }
            }
        }
        /// <summary>
        /// optional order for application restart sequence
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Int16 RestartOrder { get; protected set; }

        /// <summary>
        /// optional order for application restart sequence converted to and from tring handling
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "RsOrder")]
        internal String RestartOrderString
        {
            get
            {
                // This mirrors ShutdownOrderString, so an RsOrder of zero or less is never
                // written.
                if (RestartOrder > ConflictingApplicationComponent.InitialOrderValue)
                {
                    return RestartOrder.ToString();
                }
                return null;
            }
            set
            {
                // remove existing value
                RestartOrder = ConflictingApplicationComponent.InitialOrderValue;
                // we need a value greater than 0
                Int16 parsedValue;
                Boolean couldParse = Int16.TryParse(value, out parsedValue);
                // The same rule applies as for SdOrder: values that fail to parse or are not
                // positive leave RestartOrder at zero.
                if (couldParse && (parsedValue > ConflictingApplicationComponent.InitialOrderValue))
                {
                    RestartOrder = parsedValue;
                }
            }
        }

        /// <summary>
        /// If specified only for Type = L0ConflictingApplicationComponentType.Process.
        /// If it is not specified then only one image file with the specified name will
        /// attached to all versions. If it is specified then for every version a new image
        /// file will be attached.
        /// Copies all the version strings of the image files to the given list.
        /// </summary>
        public void GetVersions(IList<String> versions)
        {
            if (versions == null)
            {
                throw new ArgumentNullException("versions");
            }
            // The caller's list is cleared before filling, so earlier contents are lost even when
            // no versions exist.
            versions.Clear();
            // Versions may be set to null through its setter during deserialization, so a null
            // list is treated as having no versions.
            if (Versions == null)
            {
                return;
            }
            foreach (String version in Versions)
            {
                versions.Add(version);
            }
        }

        /// <summary>
        /// empty constructur
        /// </summary>
        internal ConflictingApplicationComponent()
        {
            Type = L0ConflictingApplicationComponentType.None;
            Name = null;
            // Versions starts as an empty list so the serializer and GetVersions never see null on
            // a new instance.
            Versions = new List<String>();
            Shutdown = L0ConflictingApplicationShutdownType.None;
            ShutdownOrder = ConflictingApplicationComponent.InitialOrderValue;
            Restart = L0ConflictingApplicationRestartType.None;
            RestartOrder = ConflictingApplicationComponent.InitialOrderValue;
        }

        /// <summary>
        /// initialize from command
        /// </summary>
        /// <param name="component">command to copy from</param>
        internal ConflictingApplicationComponent(IL0ConflictingApplicationComponent component)
        {
            Type = component.Type;
            Name = component.Name;
            // A new list is filled by the source, so this object never shares the source's version
            // list.
            Versions = new List<String>();
            Shutdown = component.Shutdown;
            ShutdownOrder = component.ShutdownOrder;
            Restart = component.Restart;
            RestartOrder = component.RestartOrder;
            // This must come after the list is created, because GetVersions fills the list it is
            // given.
            component.GetVersions(Versions);
        }
    }
}
