/*
 * Describes one process or service of a conflicting application: its name, its versions, and how
 * and in what position it is shut down and restarted. Each enum or number lives in an XmlIgnore
 * property and is mirrored by an internal string property. That property's setter maps text to a
 * value and unknown text to a fallback. Type is mapped as an XML attribute and the rest as
 * elements. Order values from text are kept only if positive, so 0 stands for no order. An order
 * of 0 or less reads back as null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals
{
    internal class ConflictingApplicationComponent : IConflictingApplicationComponent
    {
        #region Private String Constants

        /// <summary>
        /// String switches compare case-sensitively, so "kill" or "service" falls through to the
        /// None fallback.
        /// </summary>
        private const string StringClose = "Close";

        private const string StringContinue = "Continue";

        private const string StringKill = "Kill";

        private const string StringPause = "Pause";

        private const string StringProcess = "Process";

        private const string StringService = "Service";

        private const string StringStart = "Start";

        private const string StringStop = "Stop";

        #endregion

        #region Private Constants

        private const short InitialOrderValue = 0;

        #endregion

        #region Properties - IConflictingApplicationComponent Members

        [XmlIgnore]
        public ConflictingApplicationComponentType Type { get; protected set; }

        /// <summary>
        /// For None this getter returns string.Empty, where the other string getters return null.
        /// Any unknown or missing attribute text sets None.
        /// </summary>
        [XmlAttribute(AttributeName = "Type")]
        internal string TypeString
        {
            get
            {
                switch (this.Type)
                {
                    case ConflictingApplicationComponentType.Process:
                        return StringProcess;
                    case ConflictingApplicationComponentType.Service:
                        return StringService;
                    default:
                        return string.Empty;
                }
            }

            set
            {
                switch (value)
                {
                    case StringProcess:
                        this.Type = ConflictingApplicationComponentType.Process;
                        return;
                    case StringService:
                        this.Type = ConflictingApplicationComponentType.Service;
                        return;
                    default:
                        this.Type = ConflictingApplicationComponentType.None;
                        return;
                }
            }
        }

        public string Name { get; internal set; }

        /// <summary>
        /// Each Version element adds one entry. GetVersions copies these strings out to callers.
        /// </summary>
        [XmlElement(ElementName = "Version", IsNullable = false)]
        internal List<string> Versions { get; set; }

        [XmlIgnore]
        public ConflictingApplicationShutdownType Shutdown { get; protected set; }

        /// <summary>
        /// Maps only Close, Kill, Pause and Stop. Shutdown values used at application level, such
        /// as Normal, read back as null.
        /// </summary>
        [XmlElement(ElementName = "Shutdown")]
        internal string ShutdownString
        {
            get
            {
                switch (this.Shutdown)
                {
                    case ConflictingApplicationShutdownType.Close:
                        return StringClose;
                    case ConflictingApplicationShutdownType.Kill:
                        return StringKill;
                    case ConflictingApplicationShutdownType.Pause:
                        return StringPause;
                    case ConflictingApplicationShutdownType.Stop:
                        return StringStop;
                    default:
                        return null;
                }
            }

            set
            {
                switch (value)
                {
                    case StringClose:
                        this.Shutdown = ConflictingApplicationShutdownType.Close;
                        return;
                    case StringKill:
                        this.Shutdown = ConflictingApplicationShutdownType.Kill;
                        return;
                    case StringPause:
                        this.Shutdown = ConflictingApplicationShutdownType.Pause;
                        return;
                    case StringStop:
                        this.Shutdown = ConflictingApplicationShutdownType.Stop;
                        return;
                    default:
                        this.Shutdown = ConflictingApplicationShutdownType.None;
                        return;
                }
            }
        }

        [XmlIgnore]
        public short ShutdownOrder { get; protected set; }

        [XmlElement(ElementName = "SdOrder")]
        internal string ShutdownOrderString
        {
            // A stored order of zero or less reads back as null, so that value is not written out
            // as a number.
            get
            {
                if (this.ShutdownOrder > 0)
                {
                    return this.ShutdownOrder.ToString();
                }

                return null;
            }

            set
            {
                // The reset to 0 comes first, so text that fails to parse clears any earlier value
                // instead of keeping it.
                this.ShutdownOrder = 0;

                short shutdownOrder;
                bool shutdownOrderParsed = short.TryParse(value, out shutdownOrder);
                // For example, "3" gives 3, while "0", "-2", "abc", null and "40000" (too large
                // for short) all leave 0.
                if (shutdownOrderParsed && shutdownOrder > 0)
                {
                    this.ShutdownOrder = shutdownOrder;
                }
            }
        }

        [XmlIgnore]
        public ConflictingApplicationRestartType Restart { get; protected set; }

        [XmlElement(ElementName = "Restart")]
        internal string RestartString
        {
            get
            {
                // Maps only Continue and Start. Restart values used at application level, such as
                // Ordered, read back as null.
                switch (this.Restart)
                {
                    case ConflictingApplicationRestartType.Continue:
                        return StringContinue;
                    case ConflictingApplicationRestartType.Start:
                        return StringStart;
                    default:
                        return null;
                }
            }

            set
            {
                switch (value)
                {
                    case StringContinue:
                        this.Restart = ConflictingApplicationRestartType.Continue;
                        return;
                    case StringStart:
                        this.Restart = ConflictingApplicationRestartType.Start;
                        return;
                    default:
                        this.Restart = ConflictingApplicationRestartType.None;
                        return;
                }
            }
        }

        [XmlIgnore]
        public short RestartOrder { get; protected set; }

        [XmlElement(ElementName = "RsOrder")]
        internal string RestartOrderString
        {
            get
            {
                if (this.RestartOrder > 0)
                {
                    return this.RestartOrder.ToString();
                }

                return null;
            }

            set
            {
                // This follows the same rule as ShutdownOrderString: it resets first and keeps
                // only positive values that fit in a short.
                this.RestartOrder = 0;

                short restartOrder;
                bool restartOrderParsed = short.TryParse(value, out restartOrder);
                if (restartOrderParsed && restartOrder > 0)
                {
                    this.RestartOrder = restartOrder;
                }
            }
        }

        #endregion

        #region Properties - IConflictingApplicationComponent

        /// <summary>
        /// The caller's list is cleared and then refilled, so a null Versions gives an empty list.
        /// A null argument throws before the list is cleared.
        /// </summary>
        public void GetVersions(IList<string> versions)
        {
            if (versions == null)
            {
                throw new System.ArgumentNullException("versions");
            }

            versions.Clear();

            if (this.Versions == null)
            {
                return;
            }

            foreach (var version in this.Versions)
            {
                versions.Add(version);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// With these values, TypeString reads back as string.Empty and the other string properties
        /// read back as null.
        /// </summary>
        internal ConflictingApplicationComponent()
        {
            this.Type = ConflictingApplicationComponentType.None;
            this.Name = null;
            this.Versions = new List<string>();
            this.Shutdown = ConflictingApplicationShutdownType.None;
            this.ShutdownOrder = 0;
            this.Restart = ConflictingApplicationRestartType.None;
            this.RestartOrder = 0;
        }

        /// <summary>
        /// Orders are copied directly, so they skip the positive-only filter. A negative source
        /// order stays in the property even though its string getter returns null. A null component
        /// throws NullReferenceException at its first access.
        /// </summary>
        internal ConflictingApplicationComponent(IConflictingApplicationComponent component)
        {
            this.Type = component.Type;
            this.Name = component.Name;
            this.Versions = new List<string>();
            this.Shutdown = component.Shutdown;
            this.ShutdownOrder = component.ShutdownOrder;
            this.Restart = component.Restart;
            this.RestartOrder = component.RestartOrder;

            // GetVersions clears this new, empty list and fills it, so the versions are copied and
            // not shared with the source.
            component.GetVersions(this.Versions);
        }

        #endregion
    }
}
