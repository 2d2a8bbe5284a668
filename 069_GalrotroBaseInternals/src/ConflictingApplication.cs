/*
 * Holds one conflicting-application entry, with XmlElement attributes that name the XML elements
 * it maps to. Oem and Os keep their enum values in private fields and expose only text. Type,
 * Shutdown and Restart expose the enum, and an internal string property does the mapping between
 * text and value. Every string setter maps known text to an enum value and any other text,
 * including null, to a fallback. The parameterless constructor sets every fallback first, so
 * elements that are absent keep them. The copying constructor builds an instance from any
 * IL0ConflictingApplication and turns each component into a ConflictingApplicationComponent.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using Galrotro.Base.Contracts;
using ConflictingApplicationType = Galrotro.Base.Contracts.L0ConflictingApplicationType;
using ConflictingApplicationShutdownType = Galrotro.Base.Contracts.L0ConflictingApplicationShutdownType;
using ConflictingApplicationRestartType = Galrotro.Base.Contracts.L0ConflictingApplicationRestartType;

namespace Galrotro.Base.Internals.ConflictingApplicationHandler
{
    internal class ConflictingApplication : IL0ConflictingApplication
    {
        #region Private String Constants

        /// <summary>
        /// These literals are both the text the setters accept and the text the getters return, so
        /// changing one changes what files must contain and what is written out. String switches
        /// compare case-sensitively, so "acer" does not match.
        /// </summary>
        private const string StringAcer = "ACER";

        private const string StringDell = "DELL";

        private const string StringHewlett = "HEWLETT";

        private const string StringLenovo = "LENOVO";

        private const string StringMobile = "Mobile";

        private const string StringMobileWlan = "MobileWlan";

        private const string StringNormal = "Normal";

        private const string StringOrdered = "Ordered";

        private const string StringSamsung = "SAMSUNG";

        private const string StringSpecial = "Special";

        private const string StringWin7 = "WIN7";

        private const string StringWin8 = "WIN8";

        private const string StringWin10 = "WIN10";

        private const string StringWlan = "Wlan";

        #endregion

        #region Private Value Types

        /// <summary>
        /// All is the fallback for OEM text that is missing or not recognised, and the Oem getter
        /// returns null for it.
        /// </summary>
        private ConflictingApplicationOemType oem;

        /// <summary>
        /// All is the fallback for OS text that is missing or not recognised, and the Os getter
        /// returns null for it.
        /// </summary>
        private ConflictingApplicationOsType os;

        #endregion

        #region Properties - IConflictingApplicationInfo Members

        public short Id { get; internal set; }

        public string GuiName { get; internal set; }

        /// <summary>
        /// The round trip loses unknown text: "DELL" is stored as Dell and reads back as "DELL",
        /// but "IBM" is stored as All and reads back as null.
        /// </summary>
        [XmlElement(ElementName = "OEM", IsNullable = false)]
        public string Oem
        {
            get
            {
                switch (this.oem)
                {
                    case ConflictingApplicationOemType.Acer:
                        return StringAcer;
                    case ConflictingApplicationOemType.Dell:
                        return StringDell;
                    case ConflictingApplicationOemType.Hewlett:
                        return StringHewlett;
                    case ConflictingApplicationOemType.Lenovo:
                        return StringLenovo;
                    case ConflictingApplicationOemType.Samsung:
                        return StringSamsung;
                    default:
                        return null;
                }
            }

            internal set
            {
                switch (value)
                {
                    case StringAcer:
                        this.oem = ConflictingApplicationOemType.Acer;
                        return;
                    case StringDell:
                        this.oem = ConflictingApplicationOemType.Dell;
                        return;
                    case StringHewlett:
                        this.oem = ConflictingApplicationOemType.Hewlett;
                        return;
                    case StringLenovo:
                        this.oem = ConflictingApplicationOemType.Lenovo;
                        return;
                    case StringSamsung:
                        this.oem = ConflictingApplicationOemType.Samsung;
                        return;
                    default:
                        // Null text also ends up here, because no case matches null.
                        this.oem = ConflictingApplicationOemType.All;
                        return;
                }
            }
        }

        /// <summary>
        /// Only the three Windows values round-trip. Any other text becomes All, which reads back
        /// as null.
        /// </summary>
        [XmlElement(ElementName = "OS", IsNullable = false)]
        public string Os
        {
            get
            {
                switch (this.os)
                {
                    case ConflictingApplicationOsType.Windows7:
                        return StringWin7;
                    case ConflictingApplicationOsType.Windows8:
                        return StringWin8;
                    case ConflictingApplicationOsType.Windows10:
                        return StringWin10;
                    default:
                        return null;
                }
            }

            internal set
            {
                switch (value)
                {
                    case StringWin7:
                        this.os = ConflictingApplicationOsType.Windows7;
                        return;
                    case StringWin8:
                        this.os = ConflictingApplicationOsType.Windows8;
                        return;
                    case StringWin10:
                        this.os = ConflictingApplicationOsType.Windows10;
                        return;
                    default:
                        this.os = ConflictingApplicationOsType.All;
                        return;
                }
            }
        }

        /// <summary>
        /// The enum itself is kept out of the XML mapping. TypeString carries its text.
        /// </summary>
        [XmlIgnore]
        public ConflictingApplicationType Type { get; protected set; }

        /// <summary>
        /// Any unrecognised text, including null, maps to None. A missing Type element therefore
        /// leaves the constructor's None in place.
        /// </summary>
        [XmlElement(ElementName = "Type")]
        internal string TypeString
        {
            // Only Mobile, MobileWlan and Wlan have text. None and any other value give null.
            get
            {
                switch (this.Type)
                {
                    case ConflictingApplicationType.Mobile:
                        return StringMobile;
                    case ConflictingApplicationType.MobileWlan:
                        return StringMobileWlan;
                    case ConflictingApplicationType.Wlan:
                        return StringWlan;
                    default:
                        return null;
                }
            }

            set
            {
                switch (value)
                {
                    case StringMobile:
                        this.Type = ConflictingApplicationType.Mobile;
                        return;
                    case StringMobileWlan:
                        this.Type = ConflictingApplicationType.MobileWlan;
                        return;
                    case StringWlan:
                        this.Type = ConflictingApplicationType.Wlan;
                        return;
                    default:
                        this.Type = ConflictingApplicationType.None;
                        return;
                }
            }
        }

        /// <summary>
        /// The component class uses the same enum type with the values Close, Kill, Pause and Stop.
        /// This class maps only Normal, Ordered and Special, so a value such as Kill, set through
        /// the copying constructor, reads back through ShutdownString as null.
        /// </summary>
        [XmlIgnore]
        public ConflictingApplicationShutdownType Shutdown { get; protected set; }

        [XmlElement(ElementName = "Shutdown")]
        internal string ShutdownString
        {
            get
            {
                // The getter's default covers None and every value not named here, including those
                // the component class uses.
                switch (this.Shutdown)
                {
                    case ConflictingApplicationShutdownType.Normal:
                        return StringNormal;
                    case ConflictingApplicationShutdownType.Ordered:
                        return StringOrdered;
                    case ConflictingApplicationShutdownType.Special:
                        return StringSpecial;
                    default:
                        return null;
                }
            }

            set
            {
                switch (value)
                {
                    case StringNormal:
                        this.Shutdown = ConflictingApplicationShutdownType.Normal;
                        return;
                    case StringOrdered:
                        this.Shutdown = ConflictingApplicationShutdownType.Ordered;
                        return;
                    case StringSpecial:
                        this.Shutdown = ConflictingApplicationShutdownType.Special;
                        return;
                    default:
                        this.Shutdown = ConflictingApplicationShutdownType.None;
                        return;
                }
            }
        }

        /// <summary>
        /// Only Normal, Ordered and Special map to text here. The component-level values Continue
        /// and Start read back as null.
        /// </summary>
        [XmlIgnore]
        public ConflictingApplicationRestartType Restart { get; protected set; }

        [XmlElement(ElementName = "Restart")]
        internal string RestartString
        {
            get
            {
                switch (this.Restart)
                {
                    case ConflictingApplicationRestartType.Normal:
                        return StringNormal;
                    case ConflictingApplicationRestartType.Ordered:
                        return StringOrdered;
                    case ConflictingApplicationRestartType.Special:
                        return StringSpecial;
                    default:
                        return null;
                }
            }

            set
            {
                switch (value)
                {
                    case StringNormal:
                        this.Restart = ConflictingApplicationRestartType.Normal;
                        return;
                    case StringOrdered:
                        this.Restart = ConflictingApplicationRestartType.Ordered;
                        return;
                    case StringSpecial:
                        this.Restart = ConflictingApplicationRestartType.Special;
                        return;
                    default:
                        this.Restart = ConflictingApplicationRestartType.None;
                        return;
                }
            }
        }

        /// <summary>
        /// Stored as given, with no mapping or check.
        /// </summary>
        [XmlElement(ElementName = "SpLib", IsNullable = false)]
        public string SpecialDllName { get; internal set; }

        #endregion

        #region Properties - IConflictingApplication Members

        /// <summary>
        /// Both constructors start this as an empty list, but the internal setter can assign null,
        /// and GetComponents handles that case.
        /// </summary>
        [XmlElement(ElementName = "Component", IsNullable = false)]
        internal List<ConflictingApplicationComponent> Components { get; set; }

        /// <summary>
        /// Fills a list owned by the caller instead of returning Components, so callers cannot
        /// change the internal list. The list is cleared first, so a null Components gives the
        /// caller an empty list. The items added are the same component objects, not copies. A null
        /// argument throws before anything is cleared.
        /// </summary>
        public void GetComponents(IList<IL0ConflictingApplicationComponent> components)
        {
            if (components == null)
            {
                throw new System.ArgumentNullException("components");
            }

            components.Clear();

            if (this.Components == null)
            {
                return;
            }

            foreach (var component in this.Components)
            {
                components.Add(component);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// These values are the same fallbacks the string setters use, so a freshly built instance
        /// reads back null for OEM, OS, Type, Shutdown, Restart and SpLib.
        /// </summary>
        internal ConflictingApplication()
        {
            this.Id = 0;
            this.GuiName = null;
            this.oem = ConflictingApplicationOemType.All;
            this.os = ConflictingApplicationOsType.All;
            this.Type = ConflictingApplicationType.None;
            this.Shutdown = ConflictingApplicationShutdownType.None;
            this.Restart = ConflictingApplicationRestartType.None;
            this.SpecialDllName = null;
            this.Components = new List<ConflictingApplicationComponent>();
        }

        /// <summary>
        /// Oem and Os go through their string setters, so source text that is not recognised
        /// becomes All. The enum properties are copied directly, without any mapping. A null
        /// application throws NullReferenceException at its first member access.
        /// </summary>
        internal ConflictingApplication(IL0ConflictingApplication application)
        {
            // Id, GuiName and Type are read through IL0ConflictingApplicationInfo, because those
            // members are declared on that interface.
            this.Id = application.Id;
            this.GuiName = application.GuiName;
            this.Oem = application.Oem;
            this.Os = application.Os;
            this.Type = application.Type;
            this.Shutdown = application.Shutdown;
            this.Restart = application.Restart;
            this.SpecialDllName = application.SpecialDllName;
            this.Components = new List<ConflictingApplicationComponent>();

            // The source writes its components into this temporary list. Each one is then wrapped
            // in a new ConflictingApplicationComponent, so the copy does not share component
            // objects with the source.
            IList<IL0ConflictingApplicationComponent> sourceComponents = new List<IL0ConflictingApplicationComponent>();
            application.GetComponents(sourceComponents);
            foreach (var sourceComponent in sourceComponents)
            {
                this.Components.Add(new ConflictingApplicationComponent(sourceComponent));
            }
        }

        #endregion
    }
}
