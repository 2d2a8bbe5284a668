/*
 * Turns a MobileConnectProfile object graph into XML by walking it depth first, with one private
 * writer per type. The public entry starts the document and hands the root to the profile writer,
 * which writes each section in a fixed order by calling the writer for that property's type; those
 * writers recurse into nested objects and lists, and enum values become member names through
 * string-returning mappers. Each object writer follows one pattern: write nothing (or a nil
 * element) for null, refuse a runtime type it does not expect unless a known subtype can be handed
 * on with an xsi:type, open the element, write attributes before child elements, then close it.
 * All output state lives in the XmlSerializationWriter base class, so these methods only work when
 * called inside one document, after WriteStartDocument and before the root's end tag.
 */
namespace Galrotro.MobileConnectProfileSerialization {
    using System.Xml.Serialization;
    using System.Xml;
    using System;
    
    
    /// <summary>
    /// Extends the framework's XmlSerializationWriter, whose protected helpers do the actual
    /// output: the element, attribute, nil and xsi:type writers, the value converters and the
    /// exception factories. This class only decides element and attribute names, their order, and
    /// how each value is converted to text.
    /// </summary>
    public class XmlSerializationWriterMobileConnectProfile : System.Xml.Serialization.XmlSerializationWriter {
        
        /// <summary>
        /// Public entry point for one document. A null argument still yields a root element, marked
        /// nil. Otherwise the root is written with isNullable true and needType false, so the
        /// argument must be exactly a MobileConnectProfile. An argument that is not a
        /// MobileConnectProfile at all fails in the cast below with an InvalidCastException, while
        /// an instance of a derived class passes the cast and is then refused by the exact-type
        /// check in the profile writer.
        /// </summary>
        public void Write83_MobileConnectProfile(object o) {
            // Called before either branch, so the nil root and the normal root are both preceded
            // by the document start; the base writer emits a declaration only while its underlying
            // writer is still at the start state.
            this.WriteStartDocument();
            // A null root cannot simply be skipped the way a null child is, because a document
            // needs exactly one root element. WriteNullTagLiteral therefore writes an empty
            // MobileConnectProfile element carrying xsi:nil="true", and the method returns without
            // writing anything else.
            if ((o == null)) {
                this.WriteNullTagLiteral(@"MobileConnectProfile", @"");
                return;
            }
            // Prepares the base class's set of objects currently being written before the root is
            // opened. Each WriteStartElement call that receives an object adds it, and the
            // matching WriteEndElement(o) removes it, so a graph that leads back to an object that
            // is still open throws instead of recursing forever.
            this.TopLevelElement();
            // The root is passed with isNullable true and needType false. Null has already been
            // handled above, so the profile writer always receives an object from this caller.
            this.Write82_MobileConnectProfile(@"MobileConnectProfile", @"", ((global::Galrotro.Data.MobileConnectProfile)(o)), true, false);
        }
        
        /// <summary>
        /// Writes the profile element and all its sections. The isNullable and needType pair recurs
        /// in every object writer in this class. isNullable decides whether a null becomes an
        /// xsi:nil element or vanishes. needType false means the runtime type must match exactly,
        /// and needType true adds an xsi:type attribute naming the type. Every section below is
        /// passed false for both flags, so a null section is simply left out, and an instance of a
        /// subclass in any section throws.
        /// </summary>
        private void Write82_MobileConnectProfile(string n, string ns, global::Galrotro.Data.MobileConnectProfile o, bool isNullable, bool needType) {
            // The entry point already deals with null, so with that caller this branch does not
            // run. If it did, the isNullable true that the entry point passes would produce the
            // same nil element.
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            // Exact-type check: GetType is compared with !=, so even a subclass of
            // MobileConnectProfile is refused with the base class's unknown-type exception instead
            // of being written with its extra members missing.
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.MobileConnectProfile))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            // Passes the profile object so that the WriteEndElement(o) at the end closes the same
            // tracked entry. The false and null arguments ask for no forced prefix and no extra
            // namespace declarations.
            this.WriteStartElement(n, ns, o, false, null);
            // Only taken when needType is true. The one caller in this class passes false, so no
            // xsi:type is written on the root.
            if (needType) {
                this.WriteXsiType(@"MobileConnectProfile", @"");
            }
            // The sections become child elements in exactly this call order, so reordering these
            // calls reorders the document. The element name given to each call matches the
            // property it reads, and each cast only restates the property's type.
            this.Write7_ConnectionPreferences(@"ConnectionData", @"", ((global::Galrotro.Data.ConnectionPreferences)(o.ConnectionData)), false, false);
            this.Write12_WanDevices(@"Wans", @"", ((global::Galrotro.Data.WanDevices)(o.Wans)), false, false);
            this.Write14_SimCards(@"Sims", @"", ((global::Galrotro.Data.SimCards)(o.Sims)), false, false);
            this.Write16_LanProfiles(@"LANs", @"", ((global::Galrotro.Data.LanProfiles)(o.LANs)), false, false);
            this.Write24_WlanDevices(@"WLANs", @"", ((global::Galrotro.Data.WlanDevices)(o.WLANs)), false, false);
            this.Write25_BuildVersion(@"BuildVersionInfo", @"", ((global::Galrotro.Data.BuildVersion)(o.BuildVersionInfo)), false, false);
            this.Write37_QualaliaPrograms(@"UserButtons", @"", ((global::Galrotro.Data.QualaliaPrograms)(o.UserButtons)), false, false);
            this.Write38_VpnDef(@"VPN", @"", ((global::Galrotro.Data.MobileConnectProfile.VpnDef)(o.VPN)), false, false);
            this.Write40_Updates(@"UpdateMobileConnect", @"", ((global::Galrotro.Data.MobileConnectProfile.Updates)(o.UpdateMobileConnect)), false, false);
            this.Write42_LockSettings(@"Locks", @"", ((global::Galrotro.Data.MobileConnectProfile.LockSettings)(o.Locks)), false, false);
            this.Write44_Notifications(@"Notification", @"", ((global::Galrotro.Data.MobileConnectProfile.Notifications)(o.Notification)), false, false);
            this.Write45_OptimisationProfile(@"OptimizeMobileConnect", @"", ((global::Galrotro.Data.MobileConnectProfile.OptimisationProfile)(o.OptimizeMobileConnect)), false, false);
            this.Write52_GuiSettings(@"Gui", @"", ((global::Galrotro.Data.MobileConnectProfile.GuiSettings)(o.Gui)), false, false);
            // One ServiceModules writer serves three sibling sections, NonAbc, National and
            // International. Each becomes a separate element with its own module list, and the
            // element name is the only thing that tells the three apart.
            this.Write56_ServiceModules(@"NonAbc", @"", ((global::Galrotro.Data.OPCO.ServiceModules)(o.NonAbc)), false, false);
            this.Write56_ServiceModules(@"National", @"", ((global::Galrotro.Data.OPCO.ServiceModules)(o.National)), false, false);
            this.Write56_ServiceModules(@"International", @"", ((global::Galrotro.Data.OPCO.ServiceModules)(o.International)), false, false);
            this.Write59_SwitchingBehaviourDef(@"SwitchingBehaviour", @"", ((global::Galrotro.Data.OPCO.SwitchingBehaviourDef)(o.SwitchingBehaviour)), false, false);
            this.Write61_AbcDef(@"ABC", @"", ((global::Galrotro.Data.MobileConnectProfile.AbcDef)(o.ABC)), false, false);
            this.Write62_WlanData(@"WlanSettings", @"", ((global::Galrotro.Data.MobileConnectProfile.WlanData)(o.WlanSettings)), false, false);
            // UsageData is written after the ABC and WLAN settings and before the
            // conflicting-application data, again purely by call order.
            this.Write68_Usage(@"UsageData", @"", ((global::Galrotro.Data.Usage)(o.UsageData)), false, false);
            this.Write76_ConflictingApps(@"CA", @"", ((global::Galrotro.Data.MobileConnectProfile.ConflictingApps)(o.CA)), false, false);
            this.Write79_WindowsSettings(@"WindowsLocs", @"", ((global::Galrotro.Base.Contracts.WindowsSettings)(o.WindowsLocs)), false, false);
            this.Write81_RegistrationDef(@"Registration", @"", ((global::Galrotro.Data.MobileConnectProfile.RegistrationDef)(o.Registration)), false, false);
            // Closes the profile element. The same object is passed back, which ends its tracking
            // as an object in use.
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the registration status entirely as attributes on a single empty element: State
        /// as an enum name and two dates as XML dateTime text. None of the three values can be
        /// null, so every Registration element carries all three attributes.
        /// </summary>
        private void Write81_RegistrationDef(string n, string ns, global::Galrotro.Data.MobileConnectProfile.RegistrationDef o, bool isNullable, bool needType) {
            // The profile writer passes isNullable false, so a null Registration leaves no element
            // at all, not a nil one.
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.MobileConnectProfile.RegistrationDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"RegistrationDef", @"");
            }
            // The mapper runs before the attribute is written. For a value that is not one of its
            // three named members it throws, and the document is abandoned part-way, with the
            // element already opened in the writer.
            this.WriteAttribute(@"State", @"", this.Write80_RegistrationState(((global::Galrotro.Data.RegistrationState)(o.State))));
            // FromDateTime turns each DateTime into XML Schema dateTime text. The two dates are
            // written independently; nothing here compares them or requires one to come after the
            // other.
            this.WriteAttribute(@"SubmissionDate", @"", System.Xml.Serialization.XmlSerializationWriter.FromDateTime(((global::System.DateTime)(o.SubmissionDate))));
            this.WriteAttribute(@"RegistrationDate", @"", System.Xml.Serialization.XmlSerializationWriter.FromDateTime(((global::System.DateTime)(o.RegistrationDate))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps each RegistrationState member to the same name. A value with no case, such as
        /// (RegistrationState)7 produced by a cast, reaches default. There the number is rendered
        /// as "7" and wrapped, together with the enum's full name, in the base class's invalid-enum
        /// exception. Most mappers in this class follow the same pattern.
        /// </summary>
        private string Write80_RegistrationState(global::Galrotro.Data.RegistrationState v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.RegistrationState.NotRegistered:
                    s = @"NotRegistered";
                    break;
                case global::Galrotro.Data.RegistrationState.Submitted:
                    s = @"Submitted";
                    break;
                case global::Galrotro.Data.RegistrationState.Completed:
                    s = @"Completed";
                    break;
                default:
                    // The value is widened to long before it is formatted, so the same exception
                    // path works whatever the enum's underlying type is. The invariant culture
                    // keeps the digits free of locale-specific formatting.
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.RegistrationState");
            }
            return s;
        }
        
        /// <summary>
        /// Saves window placement data. Each Location becomes a Windows element and each FormSize a
        /// Size element; both kinds repeat directly under this element with no wrapper of their
        /// own. Three screen metrics follow as child elements. Locations come before sizes, and
        /// both lists come before the metrics, because that is the call order.
        /// </summary>
        private void Write79_WindowsSettings(string n, string ns, global::Galrotro.Base.Contracts.WindowsSettings o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Base.Contracts.WindowsSettings))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"WindowsSettings", @"");
            }
            // A null list writes nothing, exactly like an empty list, so the output does not show
            // which of the two the object held.
            global::System.Collections.Generic.List<global::Galrotro.Base.Contracts.Location> a7 = ((global::System.Collections.Generic.List<global::Galrotro.Base.Contracts.Location>)(o.ListOfWindows));
            if ((a7 != null)) {
                // Items are written by index in list order. A null entry is dropped silently,
                // because the item writer is called with isNullable false.
                for (int ia = 0; (ia < a7.Count); ia++) {
                    this.Write77_Location(@"Windows", @"", ((global::Galrotro.Base.Contracts.Location)(a7[ia])), false, false);
                }
            }
            // The Size list is handled the same way as the Windows list, after it. Its elements
            // are named Size even though the items are FormSize objects.
            global::System.Collections.Generic.List<global::Galrotro.Base.Contracts.FormSize> b7 = ((global::System.Collections.Generic.List<global::Galrotro.Base.Contracts.FormSize>)(o.ListOfSizes));
            if ((b7 != null)) {
                for (int ib = 0; (ib < b7.Count); ib++) {
                    this.Write78_FormSize(@"Size", @"", ((global::Galrotro.Base.Contracts.FormSize)(b7[ib])), false, false);
                }
            }
            // Values produced by XmlConvert need no escaping, so they go through the raw element
            // writer. A height of 1080.0 is written as 1080, and infinity or NaN are written as
            // INF or NaN.
            this.WriteElementStringRaw(@"PrimaryScreenHeight", @"", System.Xml.XmlConvert.ToString(((double)(o.PrimaryScreenHeight))));
            this.WriteElementStringRaw(@"PrimaryScreenWidth", @"", System.Xml.XmlConvert.ToString(((double)(o.PrimaryScreenWidth))));
            // NumberOfScreens is an int and is written as plain digits, such as 2. Nothing checks
            // it against the number of Windows or Size entries above.
            this.WriteElementStringRaw(@"NumberOfScreens", @"", System.Xml.XmlConvert.ToString(((int)(o.NumberOfScreens))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one stored window size as the attributes Name, Width and Height on an empty
        /// element. Width and Height are ints converted by XmlConvert, so a size of 800 by 600
        /// becomes Width="800" Height="600" on any machine culture.
        /// </summary>
        private void Write78_FormSize(string n, string ns, global::Galrotro.Base.Contracts.FormSize o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Base.Contracts.FormSize))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"FormSize", @"");
            }
            // A null Name leaves out the Name attribute instead of writing an empty one, because
            // the base attribute writer skips null values.
            this.WriteAttribute(@"Name", @"", ((string)(o.Name)));
            this.WriteAttribute(@"Width", @"", System.Xml.XmlConvert.ToString(((int)(o.Width))));
            this.WriteAttribute(@"Height", @"", System.Xml.XmlConvert.ToString(((int)(o.Height))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one saved window position: Name, plus integer X and Y, as attributes. Negative
        /// coordinates such as -1920 are written with their sign; nothing is clamped.
        /// </summary>
        private void Write77_Location(string n, string ns, global::Galrotro.Base.Contracts.Location o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Base.Contracts.Location))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"Location", @"");
            }
            this.WriteAttribute(@"Name", @"", ((string)(o.Name)));
            this.WriteAttribute(@"X", @"", System.Xml.XmlConvert.ToString(((int)(o.X))));
            // Y is written last. Attribute order follows these calls.
            this.WriteAttribute(@"Y", @"", System.Xml.XmlConvert.ToString(((int)(o.Y))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes how conflicting applications are handled: the Handling attribute first, then the
        /// configured conflicts (Apps) and the detected ones (Conflicts) as child elements. An XML
        /// writer takes attributes only before any child content, which is why the enum attribute
        /// comes before the two nested writers. Either child is omitted when its property is null.
        /// </summary>
        private void Write76_ConflictingApps(string n, string ns, global::Galrotro.Data.MobileConnectProfile.ConflictingApps o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.MobileConnectProfile.ConflictingApps))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"ConflictingApps", @"");
            }
            // Handling is mapped from the nested Manage enum, whose four named values are the only
            // ones it accepts.
            this.WriteAttribute(@"Handling", @"", this.Write69_Manage(((global::Galrotro.Data.MobileConnectProfile.ConflictingApps.Manage)(o.Handling))));
            // Apps holds the configured list, and Conflicts below holds the detected list. Both
            // writers name their items Conflict, so only these parent element names tell the two
            // lists apart.
            this.Write73_ConflictsDef(@"Apps", @"", ((global::Galrotro.Data.MobileConnectProfile.ConflictsDef)(o.Apps)), false, false);
            this.Write75_DetectedConflicts(@"Conflicts", @"", ((global::Galrotro.Data.MobileConnectProfile.DetectedConflicts)(o.Conflicts)), false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Wraps the detected-conflict list. Each DetectedConflict becomes an element named
        /// Conflict, not one named after its type. As long as the object itself is not null, its
        /// element is written even when its list is null or empty; it then has no children.
        /// </summary>
        private void Write75_DetectedConflicts(string n, string ns, global::Galrotro.Data.MobileConnectProfile.DetectedConflicts o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.MobileConnectProfile.DetectedConflicts))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"DetectedConflicts", @"");
            }
            // A null list writes no Conflict children but still closes the already opened wrapper
            // element.
            global::System.Collections.Generic.List<global::Galrotro.Data.MobileConnectProfile.DetectedConflict> a7 = ((global::System.Collections.Generic.List<global::Galrotro.Data.MobileConnectProfile.DetectedConflict>)(o.ConflictList));
            if ((a7 != null)) {
                for (int ia = 0; (ia < a7.Count); ia++) {
                    this.Write74_DetectedConflict(@"Conflict", @"", ((global::Galrotro.Data.MobileConnectProfile.DetectedConflict)(a7[ia])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one detected conflict as an integer Id and a Deactivate flag. Booleans from
        /// XmlConvert are written in lowercase, as true or false.
        /// </summary>
        private void Write74_DetectedConflict(string n, string ns, global::Galrotro.Data.MobileConnectProfile.DetectedConflict o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.MobileConnectProfile.DetectedConflict))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"DetectedConflict", @"");
            }
            // Id is written as stored. Nothing here checks that it matches the Id of any
            // configured ConflictDef.
            this.WriteAttribute(@"Id", @"", System.Xml.XmlConvert.ToString(((int)(o.Id))));
            this.WriteAttribute(@"Deactivate", @"", System.Xml.XmlConvert.ToString(((bool)(o.Deactivate))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the conflict configuration: Mode, Wizard and Type as attributes, then one
        /// Conflict element per ConflictDef in list order.
        /// </summary>
        private void Write73_ConflictsDef(string n, string ns, global::Galrotro.Data.MobileConnectProfile.ConflictsDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.MobileConnectProfile.ConflictsDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"ConflictsDef", @"");
            }
            // Mode and Type have separate mappers. An unnamed value in either throws before the
            // attribute is written, leaving this element opened but unfinished.
            this.WriteAttribute(@"Mode", @"", this.Write71_ConflictMode(((global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictMode)(o.Mode))));
            // Wizard sits between Mode and Type in the output; the attribute order follows these
            // calls.
            this.WriteAttribute(@"Wizard", @"", System.Xml.XmlConvert.ToString(((bool)(o.Wizard))));
            this.WriteAttribute(@"Type", @"", this.Write72_ConflictType(((global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictType)(o.Type))));
            // A null ConflictList writes no children, and an empty one does the same.
            global::System.Collections.Generic.List<global::Galrotro.Data.MobileConnectProfile.ConflictDef> a7 = ((global::System.Collections.Generic.List<global::Galrotro.Data.MobileConnectProfile.ConflictDef>)(o.ConflictList));
            if ((a7 != null)) {
                for (int ia = 0; (ia < a7.Count); ia++) {
                    this.Write70_ConflictDef(@"Conflict", @"", ((global::Galrotro.Data.MobileConnectProfile.ConflictDef)(a7[ia])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a single configured conflict with the attributes Id, Name and Handled. A null
        /// Name omits that attribute, while Id and Handled are always present.
        /// </summary>
        private void Write70_ConflictDef(string n, string ns, global::Galrotro.Data.MobileConnectProfile.ConflictDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.MobileConnectProfile.ConflictDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"ConflictDef", @"");
            }
            this.WriteAttribute(@"Id", @"", System.Xml.XmlConvert.ToString(((int)(o.Id))));
            // Name is the only attribute here that can be absent.
            this.WriteAttribute(@"Name", @"", ((string)(o.Name)));
            this.WriteAttribute(@"Handled", @"", System.Xml.XmlConvert.ToString(((bool)(o.Handled))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps the three ConflictType members to their names. Both is a named member with its own
        /// case, not a combination built by this method, and any unnamed value throws.
        /// </summary>
        private string Write72_ConflictType(global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictType.Wwan:
                    s = @"Wwan";
                    break;
                case global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictType.Wlan:
                    s = @"Wlan";
                    break;
                case global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictType.Both:
                    s = @"Both";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictType");
            }
            return s;
        }
        
        /// <summary>
        /// Six named modes, each written as its own name. There is no flag decomposition, so a
        /// combined or unknown value throws instead of being written.
        /// </summary>
        private string Write71_ConflictMode(global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictMode v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictMode.Auto:
                    s = @"Auto";
                    break;
                case global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictMode.Individual:
                    s = @"Individual";
                    break;
                case global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictMode.Off:
                    s = @"Off";
                    break;
                case global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictMode.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictMode.NotDefined:
                    s = @"NotDefined";
                    break;
                case global::Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictMode.NotDefinedAndCancelled:
                    s = @"NotDefinedAndCancelled";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.MobileConnectProfile.ConflictsDef.ConflictMode");
            }
            return s;
        }
        
        /// <summary>
        /// Mapper for the Handling attribute of ConflictingApps. It has four named values, and
        /// anything else throws.
        /// </summary>
        private string Write69_Manage(global::Galrotro.Data.MobileConnectProfile.ConflictingApps.Manage v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.MobileConnectProfile.ConflictingApps.Manage.Auto:
                    s = @"Auto";
                    break;
                case global::Galrotro.Data.MobileConnectProfile.ConflictingApps.Manage.Individually:
                    s = @"Individually";
                    break;
                case global::Galrotro.Data.MobileConnectProfile.ConflictingApps.Manage.Ignore:
                    s = @"Ignore";
                    break;
                case global::Galrotro.Data.MobileConnectProfile.ConflictingApps.Manage.Undefined:
                    s = @"Undefined";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.MobileConnectProfile.ConflictingApps.Manage");
            }
            return s;
        }
        
        /// <summary>
        /// Writes usage records and limits. Mobile session records become Wan elements and WLAN
        /// records become Wlan elements; then come the WWAN and WLAN limit elements, one flag, four
        /// counters and finally the generic property bag. The two session lists are unwrapped
        /// repeated elements, so Wan and Wlan items sit directly under the usage element.
        /// </summary>
        private void Write68_Usage(string n, string ns, global::Galrotro.Data.Usage o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.Usage))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"Usage", @"");
            }
            // WanList holds UsageMobile items.
            global::System.Collections.Generic.List<global::Galrotro.Data.UsageMobile> a7 = ((global::System.Collections.Generic.List<global::Galrotro.Data.UsageMobile>)(o.WanList));
            if ((a7 != null)) {
                for (int ia = 0; (ia < a7.Count); ia++) {
                    // Each item goes straight to the UsageMobile writer with needType false, so an
                    // instance of a UsageMobile subclass in this list throws.
                    this.Write64_UsageMobile(@"Wan", @"", ((global::Galrotro.Data.UsageMobile)(a7[ia])), false, false);
                }
            }
            // WlanList holds UsageCommon items.
            global::System.Collections.Generic.List<global::Galrotro.Data.UsageCommon> b7 = ((global::System.Collections.Generic.List<global::Galrotro.Data.UsageCommon>)(o.WlanList));
            if ((b7 != null)) {
                for (int ib = 0; (ib < b7.Count); ib++) {
                    // The UsageCommon writer also accepts a UsageMobile instance and writes it
                    // with xsi:type, so a mobile record in the WLAN list keeps its extra
                    // attributes in the output.
                    this.Write63_UsageCommon(@"Wlan", @"", ((global::Galrotro.Data.UsageCommon)(b7[ib])), false, false);
                }
            }
            // One UsageLimit writer serves both limits. The element names WWAN and WLAN are the
            // only thing that distinguishes them.
            this.Write67_UsageLimit(@"WWAN", @"", ((global::Galrotro.Data.UsageLimit)(o.WWAN)), false, false);
            this.Write67_UsageLimit(@"WLAN", @"", ((global::Galrotro.Data.UsageLimit)(o.WLAN)), false, false);
            // ShowWlanUsage and the four Current counters are raw element text. A volume of 1500,
            // for example, is written as the text 1500 inside its element.
            this.WriteElementStringRaw(@"ShowWlanUsage", @"", System.Xml.XmlConvert.ToString(((bool)(o.ShowWlanUsage))));
            this.WriteElementStringRaw(@"CurrentalvoZoUsageVolume", @"", System.Xml.XmlConvert.ToString(((int)(o.CurrentalvoZoUsageVolume))));
            this.WriteElementStringRaw(@"CurrentWlanUsageVolume", @"", System.Xml.XmlConvert.ToString(((int)(o.CurrentWlanUsageVolume))));
            this.WriteElementStringRaw(@"CurrentalvoZoUsageTime", @"", System.Xml.XmlConvert.ToString(((int)(o.CurrentalvoZoUsageTime))));
            this.WriteElementStringRaw(@"CurrentWlanUsageTime", @"", System.Xml.XmlConvert.ToString(((int)(o.CurrentWlanUsageTime))));
            // Properties comes last, after every scalar element, and is left out when null.
            this.Write35_GenericProperties(@"Properties", @"", ((global::Galrotro.Data.GenericProperties)(o.Properties)), false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// A key/value bag with an optional Default attribute. It is shared by Usage.Properties and
        /// QualaliaProgram.NotExist.
        /// </summary>
        private void Write35_GenericProperties(string n, string ns, global::Galrotro.Data.GenericProperties o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.GenericProperties))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"GenericProperties", @"");
            }
            // Default is an attribute, so it has to come before the Prop children. It is left out
            // when null.
            this.WriteAttribute(@"Default", @"", ((string)(o.Default)));
            // The list of pairs is read from Props, and a null list writes no Prop elements.
            global::System.Collections.Generic.List<global::Galrotro.Data.GenericProperty> b = ((global::System.Collections.Generic.List<global::Galrotro.Data.GenericProperty>)(o.Props));
            if ((b != null)) {
                // Each GenericProperty becomes a Prop element in list order. Duplicate keys are
                // written as they are; nothing here checks for them.
                for (int ia = 0; (ia < b.Count); ia++) {
                    this.Write34_GenericProperty(@"Prop", @"", ((global::Galrotro.Data.GenericProperty)(b[ia])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one key/value pair as the attributes Key and Val on an empty element. Each is
        /// skipped on its own when null, so a pair with a null Val appears with only a Key
        /// attribute.
        /// </summary>
        private void Write34_GenericProperty(string n, string ns, global::Galrotro.Data.GenericProperty o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.GenericProperty))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"GenericProperty", @"");
            }
            // Attribute text is escaped by the writer, so quotes, ampersands or angle brackets in
            // Key or Val are written as entities.
            this.WriteAttribute(@"Key", @"", ((string)(o.Key)));
            // Val is always written after Key.
            this.WriteAttribute(@"Val", @"", ((string)(o.Val)));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a usage cap as ten attributes on an empty element. Three XML names are
        /// abbreviations: TH carries Threshold, HH carries ShowHours and MB carries ShowMB.
        /// Threshold is a double formatted by XmlConvert, so 0.8 is written as 0.8 and 1.0 as 1.
        /// </summary>
        private void Write67_UsageLimit(string n, string ns, global::Galrotro.Data.UsageLimit o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.UsageLimit))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"UsageLimit", @"");
            }
            this.WriteAttribute(@"Data", @"", System.Xml.XmlConvert.ToString(((int)(o.Data))));
            this.WriteAttribute(@"Time", @"", System.Xml.XmlConvert.ToString(((int)(o.Time))));
            this.WriteAttribute(@"UseData", @"", System.Xml.XmlConvert.ToString(((bool)(o.UseData))));
            // Prevent is a three-state value, not a bool. It goes through the TFU mapper, so
            // Unknown stays distinct from False.
            this.WriteAttribute(@"Prevent", @"", this.Write65_TFU(((global::Galrotro.Data.TFU)(o.Prevent))));
            this.WriteAttribute(@"WarnBefore", @"", System.Xml.XmlConvert.ToString(((int)(o.WarnBefore))));
            this.WriteAttribute(@"WarnWhen", @"", System.Xml.XmlConvert.ToString(((int)(o.WarnWhen))));
            this.WriteAttribute(@"StartDay", @"", System.Xml.XmlConvert.ToString(((int)(o.StartDay))));
            // The attribute name TH is what appears in the XML for Threshold.
            this.WriteAttribute(@"TH", @"", System.Xml.XmlConvert.ToString(((double)(o.Threshold))));
            this.WriteAttribute(@"HH", @"", System.Xml.XmlConvert.ToString(((bool)(o.ShowHours))));
            this.WriteAttribute(@"MB", @"", System.Xml.XmlConvert.ToString(((bool)(o.ShowMB))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the three-state value as Unknown, False or True, capitalised exactly so. Booleans
        /// from XmlConvert elsewhere in this class are lowercase. Any other number throws.
        /// </summary>
        private string Write65_TFU(global::Galrotro.Data.TFU v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.TFU.Unknown:
                    s = @"Unknown";
                    break;
                case global::Galrotro.Data.TFU.False:
                    s = @"False";
                    break;
                case global::Galrotro.Data.TFU.True:
                    s = @"True";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.TFU");
            }
            return s;
        }
        
        /// <summary>
        /// Writes one session record as nine attributes with short names. T carries Bearer, ST the
        /// start time, Dn and Up the traffic counters, ReVo and ReDu the volume and duration at
        /// reset, Show the ShowEntry flag, Err the DisconnectReason text and Dur the Duration.
        /// </summary>
        private void Write63_UsageCommon(string n, string ns, global::Galrotro.Data.UsageCommon o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            // Dispatch for the one known subtype. When needType is false and the object is really
            // a UsageMobile, it is handed to the UsageMobile writer with needType true. That
            // writer uses the same element name, adds xsi:type="UsageMobile" and writes the extra
            // mobile attributes. Any other subclass still throws.
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.UsageCommon))) {
                    // The UsageMobile check runs only when the type is not exactly UsageCommon, so
                    // plain records never take this path.
                    if ((t == typeof(global::Galrotro.Data.UsageMobile))) {
                        // isNullable is passed through unchanged, and the return keeps a second,
                        // base-type element from being written as well.
                        this.Write64_UsageMobile(n, ns, ((global::Galrotro.Data.UsageMobile)(o)), isNullable, true);
                        return;
                    }
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"UsageCommon", @"");
            }
            // These nine attributes are written in the same order as the first nine of the
            // UsageMobile writer, so both forms of a record begin alike.
            this.WriteAttribute(@"T", @"", this.Write53_RankModuleType(((global::Galrotro.Data.RankModuleType)(o.Bearer))));
            this.WriteAttribute(@"ST", @"", System.Xml.Serialization.XmlSerializationWriter.FromDateTime(((global::System.DateTime)(o.Start))));
            this.WriteAttribute(@"Dn", @"", System.Xml.XmlConvert.ToString(((int)(o.Down))));
            this.WriteAttribute(@"Up", @"", System.Xml.XmlConvert.ToString(((int)(o.Up))));
            this.WriteAttribute(@"ReVo", @"", System.Xml.XmlConvert.ToString(((int)(o.VolumeAtReset))));
            this.WriteAttribute(@"ReDu", @"", System.Xml.XmlConvert.ToString(((int)(o.DurationAtReset))));
            this.WriteAttribute(@"Show", @"", System.Xml.XmlConvert.ToString(((bool)(o.ShowEntry))));
            // Err is left out when DisconnectReason is null, so a record without a disconnect
            // reason has no Err attribute.
            this.WriteAttribute(@"Err", @"", ((string)(o.DisconnectReason)));
            this.WriteAttribute(@"Dur", @"", System.Xml.XmlConvert.ToString(((int)(o.Duration))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps the seven bearer kinds to their names. It is shared by both usage record writers
        /// (attribute T) and by the service module writer (attribute Bearer), so a bearer value
        /// without a case makes all three of them throw.
        /// </summary>
        private string Write53_RankModuleType(global::Galrotro.Data.RankModuleType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.RankModuleType.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.RankModuleType.LAN:
                    s = @"LAN";
                    break;
                case global::Galrotro.Data.RankModuleType.PreferredWLAN:
                    s = @"PreferredWLAN";
                    break;
                case global::Galrotro.Data.RankModuleType.OtherWLAN:
                    s = @"OtherWLAN";
                    break;
                case global::Galrotro.Data.RankModuleType.DialUp:
                    s = @"DialUp";
                    break;
                case global::Galrotro.Data.RankModuleType.WWAN:
                    s = @"WWAN";
                    break;
                case global::Galrotro.Data.RankModuleType.WebSessions:
                    s = @"WebSessions";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.RankModuleType");
            }
            return s;
        }
        
        /// <summary>
        /// Writes a mobile session record: the same nine attributes as UsageCommon in the same
        /// order, then R for IsRoaming, IMEI, IMSI, Op for HomeOpId and Acc for the account type.
        /// It has no subtype dispatch, so with needType false it accepts only an exact UsageMobile.
        /// </summary>
        private void Write64_UsageMobile(string n, string ns, global::Galrotro.Data.UsageMobile o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.UsageMobile))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            // When this writer is reached from the UsageCommon writer, needType is true, and the
            // branch below adds the xsi:type that tells this element apart from a plain
            // UsageCommon with the same name.
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"UsageMobile", @"");
            }
            this.WriteAttribute(@"T", @"", this.Write53_RankModuleType(((global::Galrotro.Data.RankModuleType)(o.Bearer))));
            this.WriteAttribute(@"ST", @"", System.Xml.Serialization.XmlSerializationWriter.FromDateTime(((global::System.DateTime)(o.Start))));
            this.WriteAttribute(@"Dn", @"", System.Xml.XmlConvert.ToString(((int)(o.Down))));
            this.WriteAttribute(@"Up", @"", System.Xml.XmlConvert.ToString(((int)(o.Up))));
            this.WriteAttribute(@"ReVo", @"", System.Xml.XmlConvert.ToString(((int)(o.VolumeAtReset))));
            this.WriteAttribute(@"ReDu", @"", System.Xml.XmlConvert.ToString(((int)(o.DurationAtReset))));
            this.WriteAttribute(@"Show", @"", System.Xml.XmlConvert.ToString(((bool)(o.ShowEntry))));
            this.WriteAttribute(@"Err", @"", ((string)(o.DisconnectReason)));
            this.WriteAttribute(@"Dur", @"", System.Xml.XmlConvert.ToString(((int)(o.Duration))));
            // R carries IsRoaming as a lowercase boolean.
            this.WriteAttribute(@"R", @"", System.Xml.XmlConvert.ToString(((bool)(o.IsRoaming))));
            // IMEI, IMSI and Op are strings, and each is left out on its own when null.
            this.WriteAttribute(@"IMEI", @"", ((string)(o.IMEI)));
            this.WriteAttribute(@"IMSI", @"", ((string)(o.IMSI)));
            this.WriteAttribute(@"Op", @"", ((string)(o.HomeOpId)));
            // Acc uses the shared AccountType mapper, which throws on any value outside its six
            // names.
            this.WriteAttribute(@"Acc", @"", this.Write1_AccountType(((global::Galrotro.Base.Contracts.AccountType)(o.Account))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps the six account kinds to their names. It is used for the Acc attribute of usage
        /// records, the GUI's CurrentAccount element and the Account element of each connection
        /// preference. Values outside the six throw.
        /// </summary>
        private string Write1_AccountType(global::Galrotro.Base.Contracts.AccountType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.AccountType.Unknown:
                    s = @"Unknown";
                    break;
                case global::Galrotro.Base.Contracts.AccountType.Contract:
                    s = @"Contract";
                    break;
                case global::Galrotro.Base.Contracts.AccountType.Prepaid:
                    s = @"Prepaid";
                    break;
                case global::Galrotro.Base.Contracts.AccountType.WebSession:
                    s = @"WebSession";
                    break;
                case global::Galrotro.Base.Contracts.AccountType.Custom:
                    s = @"Custom";
                    break;
                case global::Galrotro.Base.Contracts.AccountType.CustomWebSession:
                    s = @"CustomWebSession";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Base.Contracts.AccountType");
            }
            return s;
        }
        
        /// <summary>
        /// Writes WLAN client settings as five attributes on an empty element: MSC for
        /// MsConnection, Par for Param and Path as strings, then MS for UseMS and Other for
        /// UseOther as lowercase booleans.
        /// </summary>
        private void Write62_WlanData(string n, string ns, global::Galrotro.Data.MobileConnectProfile.WlanData o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.MobileConnectProfile.WlanData))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"WlanData", @"");
            }
            // The three string attributes are each omitted when null, while the two flags always
            // appear.
            this.WriteAttribute(@"MSC", @"", ((string)(o.MsConnection)));
            this.WriteAttribute(@"Par", @"", ((string)(o.Param)));
            this.WriteAttribute(@"Path", @"", ((string)(o.Path)));
            this.WriteAttribute(@"MS", @"", System.Xml.XmlConvert.ToString(((bool)(o.UseMS))));
            this.WriteAttribute(@"Other", @"", System.Xml.XmlConvert.ToString(((bool)(o.UseOther))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the subscription attributes, then the corporate anchor point as a child element.
        /// The child is omitted when CorporateAnchorPoint is null, which leaves an element with
        /// attributes only.
        /// </summary>
        private void Write61_AbcDef(string n, string ns, global::Galrotro.Data.MobileConnectProfile.AbcDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.MobileConnectProfile.AbcDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"AbcDef", @"");
            }
            this.WriteAttribute(@"SubscriptionPlmn", @"", ((string)(o.SubscriptionPlmn)));
            this.WriteAttribute(@"Subscribed", @"", System.Xml.XmlConvert.ToString(((bool)(o.Subscribed))));
            this.WriteAttribute(@"InCorporateScenario", @"", System.Xml.XmlConvert.ToString(((bool)(o.InCorporateScenario))));
            // The anchor point type comes from a different namespace than AbcDef, but it is
            // written like any other nested object, with the exact-type check.
            this.Write60_AnchorPointDef(@"CorporateAnchorPoint", @"", ((global::Galrotro.Data.OPCO.AnchorPointDef)(o.CorporateAnchorPoint)), false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes Latency and ResponsePattern as attributes and Server as a child text element.
        /// Server goes through the escaping string writer, not the raw one, because it holds free
        /// text.
        /// </summary>
        private void Write60_AnchorPointDef(string n, string ns, global::Galrotro.Data.OPCO.AnchorPointDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.AnchorPointDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"AnchorPointDef", @"");
            }
            this.WriteAttribute(@"Latency", @"", System.Xml.XmlConvert.ToString(((int)(o.Latency))));
            this.WriteAttribute(@"ResponsePattern", @"", ((string)(o.ResponsePattern)));
            // A null Server produces no Server element, because the base writer skips null element
            // strings.
            this.WriteElementString(@"Server", @"", ((string)(o.Server)));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes switching rules as a flat run of child elements in this order: five PreventWhen
        /// flags, two switching modes, the remember flag, the suspend method, the step-down period,
        /// three more flags and four PromptWhen flags. Booleans and the period use the raw writer,
        /// while the enum names use the escaping one.
        /// </summary>
        private void Write59_SwitchingBehaviourDef(string n, string ns, global::Galrotro.Data.OPCO.SwitchingBehaviourDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.SwitchingBehaviourDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"SwitchingBehaviourDef", @"");
            }
            // Each flag becomes an element whose text is true or false.
            this.WriteElementStringRaw(@"PreventWhenRoaming", @"", System.Xml.XmlConvert.ToString(((bool)(o.PreventWhenRoaming))));
            this.WriteElementStringRaw(@"PreventWhenWebSessions", @"", System.Xml.XmlConvert.ToString(((bool)(o.PreventWhenWebSessions))));
            this.WriteElementStringRaw(@"PreventWhenVpn", @"", System.Xml.XmlConvert.ToString(((bool)(o.PreventWhenVpn))));
            this.WriteElementStringRaw(@"PreventWhenBusy", @"", System.Xml.XmlConvert.ToString(((bool)(o.PreventWhenBusy))));
            this.WriteElementStringRaw(@"PreventWhenNew", @"", System.Xml.XmlConvert.ToString(((bool)(o.PreventWhenNew))));
            // SwitchingMode and OnButtonSwitchingMode share one mapper. Each is written as a
            // member name such as Auto, and an unnamed value throws before its element is started.
            this.WriteElementString(@"SwitchingMode", @"", this.Write57_SwitchingBehaviourMode(((global::Galrotro.Data.SwitchingBehaviourMode)(o.SwitchingMode))));
            this.WriteElementString(@"OnButtonSwitchingMode", @"", this.Write57_SwitchingBehaviourMode(((global::Galrotro.Data.SwitchingBehaviourMode)(o.OnButtonSwitchingMode))));
            this.WriteElementStringRaw(@"RememberOnButtonMode", @"", System.Xml.XmlConvert.ToString(((bool)(o.RememberOnButtonMode))));
            // SuspendMethod has its own three-value mapper, which throws on anything else.
            this.WriteElementString(@"SuspendMethod", @"", this.Write58_AbcSuspendMethod(((global::Galrotro.Data.AbcSuspendMethod)(o.SuspendMethod))));
            // StepDownPeriod is an int written as plain digits, for example 30, with no range
            // check.
            this.WriteElementStringRaw(@"StepDownPeriod", @"", System.Xml.XmlConvert.ToString(((int)(o.StepDownPeriod))));
            this.WriteElementStringRaw(@"AutoDisconnectManual", @"", System.Xml.XmlConvert.ToString(((bool)(o.AutoDisconnectManual))));
            this.WriteElementStringRaw(@"HasSpecialModeChange", @"", System.Xml.XmlConvert.ToString(((bool)(o.HasSpecialModeChange))));
            this.WriteElementStringRaw(@"PromptWhenRoaming", @"", System.Xml.XmlConvert.ToString(((bool)(o.PromptWhenRoaming))));
            this.WriteElementStringRaw(@"PromptWhenWebSessions", @"", System.Xml.XmlConvert.ToString(((bool)(o.PromptWhenWebSessions))));
            this.WriteElementStringRaw(@"PromptWhenVpn", @"", System.Xml.XmlConvert.ToString(((bool)(o.PromptWhenVpn))));
            this.WriteElementStringRaw(@"PromptWhenBusy", @"", System.Xml.XmlConvert.ToString(((bool)(o.PromptWhenBusy))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Three named suspend methods; an unnamed value throws.
        /// </summary>
        private string Write58_AbcSuspendMethod(global::Galrotro.Data.AbcSuspendMethod v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.AbcSuspendMethod.StepDown:
                    s = @"StepDown";
                    break;
                case global::Galrotro.Data.AbcSuspendMethod.Manual:
                    s = @"Manual";
                    break;
                case global::Galrotro.Data.AbcSuspendMethod.SpecialManual:
                    s = @"SpecialManual";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.AbcSuspendMethod");
            }
            return s;
        }
        
        /// <summary>
        /// Prompt, Manual or Auto. It is used for both mode elements of the switching rules, and
        /// anything else throws.
        /// </summary>
        private string Write57_SwitchingBehaviourMode(global::Galrotro.Data.SwitchingBehaviourMode v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.SwitchingBehaviourMode.Prompt:
                    s = @"Prompt";
                    break;
                case global::Galrotro.Data.SwitchingBehaviourMode.Manual:
                    s = @"Manual";
                    break;
                case global::Galrotro.Data.SwitchingBehaviourMode.Auto:
                    s = @"Auto";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.SwitchingBehaviourMode");
            }
            return s;
        }
        
        /// <summary>
        /// Writes a module list as repeated Module elements in list order, directly under the
        /// element named by the caller. The profile writer calls this method three times with
        /// different element names, so the three lists are stored side by side.
        /// </summary>
        private void Write56_ServiceModules(string n, string ns, global::Galrotro.Data.OPCO.ServiceModules o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.ServiceModules))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"ServiceModules", @"");
            }
            // A null Modules list leaves the element empty, not absent.
            global::System.Collections.Generic.List<global::Galrotro.Data.OPCO.ServiceModule> a7 = ((global::System.Collections.Generic.List<global::Galrotro.Data.OPCO.ServiceModule>)(o.Modules));
            if ((a7 != null)) {
                for (int ia = 0; (ia < a7.Count); ia++) {
                    // Each module is written with needType false, so only exact ServiceModule
                    // instances are accepted.
                    this.Write55_ServiceModule(@"Module", @"", ((global::Galrotro.Data.OPCO.ServiceModule)(a7[ia])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one module entirely as attributes: its type under the name Bearer, then its
        /// visibility, Enabled, Index and Expanded.
        /// </summary>
        private void Write55_ServiceModule(string n, string ns, global::Galrotro.Data.OPCO.ServiceModule o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.OPCO.ServiceModule))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"ServiceModule", @"");
            }
            // ModuleType is stored under the attribute name Bearer. It goes through the same
            // mapper the usage records use for T.
            this.WriteAttribute(@"Bearer", @"", this.Write53_RankModuleType(((global::Galrotro.Data.RankModuleType)(o.ModuleType))));
            this.WriteAttribute(@"Visible", @"", this.Write54_ModuleVisibility(((global::Galrotro.Data.ModuleVisibility)(o.Visible))));
            this.WriteAttribute(@"Enabled", @"", System.Xml.XmlConvert.ToString(((bool)(o.Enabled))));
            // Index is written as stored. Nothing here checks that indexes are unique or
            // contiguous across the list.
            this.WriteAttribute(@"Index", @"", System.Xml.XmlConvert.ToString(((int)(o.Index))));
            this.WriteAttribute(@"Expanded", @"", System.Xml.XmlConvert.ToString(((bool)(o.Expanded))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Only Inherit and WhenConnected are named; any other value, including a combination,
        /// throws.
        /// </summary>
        private string Write54_ModuleVisibility(global::Galrotro.Data.ModuleVisibility v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.ModuleVisibility.Inherit:
                    s = @"Inherit";
                    break;
                case global::Galrotro.Data.ModuleVisibility.WhenConnected:
                    s = @"WhenConnected";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.ModuleVisibility");
            }
            return s;
        }
        
        /// <summary>
        /// Writes GUI preferences: Start and Exit modes as attributes, then a series of child
        /// elements, an optional ModuleSequence wrapper listing service types, and finally HomeZone
        /// and the alerts timestamp.
        /// </summary>
        private void Write52_GuiSettings(string n, string ns, global::Galrotro.Data.MobileConnectProfile.GuiSettings o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.MobileConnectProfile.GuiSettings))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"GuiSettings", @"");
            }
            // Start and Exit are attributes, so they have to be written before any of the child
            // elements below.
            this.WriteAttribute(@"Start", @"", this.Write46_QualaliaStartMode(((global::Galrotro.Data.QualaliaStartMode)(o.Start))));
            this.WriteAttribute(@"Exit", @"", this.Write47_QualaliaExitMode(((global::Galrotro.Data.QualaliaExitMode)(o.Exit))));
            // The four flags that follow are written as raw lowercase booleans.
            this.WriteElementStringRaw(@"StartWhenDevicePluggedIn", @"", System.Xml.XmlConvert.ToString(((bool)(o.StartWhenDevicePluggedIn))));
            this.WriteElementStringRaw(@"ExitWhenDeviceUnplugged", @"", System.Xml.XmlConvert.ToString(((bool)(o.ExitWhenDeviceUnplugged))));
            this.WriteElementStringRaw(@"ToolbarVisible", @"", System.Xml.XmlConvert.ToString(((bool)(o.ToolbarVisible))));
            this.WriteElementStringRaw(@"ShowWelcomeScreen", @"", System.Xml.XmlConvert.ToString(((bool)(o.ShowWelcomeScreen))));
            // StartupWindow and ToolTipLocation are enum names written through the escaping
            // writer. Only the ToolTipLocation mapper can produce more than one name, separated by
            // spaces.
            this.WriteElementString(@"StartupWindow", @"", this.Write48_StartupWindowType(((global::Galrotro.Data.StartupWindowType)(o.StartupWindow))));
            this.WriteElementString(@"ToolTipLocation", @"", this.Write49_ToolTipLocation(((global::Galrotro.Data.ToolTipLocation)(o.ToolTipLocation))));
            this.WriteElementStringRaw(@"ForceGuiVisible", @"", System.Xml.XmlConvert.ToString(((bool)(o.ForceGuiVisible))));
            // LastActiveControlIndex is written as stored, so -1, or an index beyond the module
            // list, passes through unchanged.
            this.WriteElementStringRaw(@"LastActiveControlIndex", @"", System.Xml.XmlConvert.ToString(((int)(o.LastActiveControlIndex))));
            this.WriteElementString(@"CurrentAccount", @"", this.Write1_AccountType(((global::Galrotro.Base.Contracts.AccountType)(o.CurrentAccount))));
            // ModuleSequence is the only list in this class written inside its own wrapper
            // element. A null list leaves out the wrapper entirely, while an empty list still
            // writes an empty ModuleSequence element, so here null and empty stay distinguishable
            // in the output.
            global::System.Collections.Generic.List<global::Galrotro.Data.ServiceType> a7 = ((global::System.Collections.Generic.List<global::Galrotro.Data.ServiceType>)(o.ModuleSequence));
            if ((a7 != null)) {
                // No object is passed to this start call, so the wrapper is not tracked as an
                // object in use. It is closed by the WriteEndElement call without arguments below.
                this.WriteStartElement(@"ModuleSequence", @"", null, false);
                for (int ia = 0; (ia < a7.Count); ia++) {
                    // Each entry is an enum value, not an object, so there is no null skipping. An
                    // entry such as Mobile is written as a ServiceType element with the text
                    // Mobile, and an unnamed value throws.
                    this.WriteElementString(@"ServiceType", @"", this.Write51_ServiceType(((global::Galrotro.Data.ServiceType)(a7[ia]))));
                }
                // Closes only the wrapper. The GuiSettings element itself is closed at the end of
                // the method.
                this.WriteEndElement();
            }
            this.WriteElementStringRaw(@"HomeZone", @"", System.Xml.XmlConvert.ToString(((bool)(o.HomeZone))));
            // The timestamp text comes from FromDateTime and needs no escaping, so the raw writer
            // is used.
            this.WriteElementStringRaw(@"AlertsLastOpenedTimestamp", @"", System.Xml.Serialization.XmlSerializationWriter.FromDateTime(((global::System.DateTime)(o.AlertsLastOpenedTimestamp))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Six named service kinds, reached only from ModuleSequence entries; anything else throws.
        /// </summary>
        private string Write51_ServiceType(global::Galrotro.Data.ServiceType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.ServiceType.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.ServiceType.Mobile:
                    s = @"Mobile";
                    break;
                case global::Galrotro.Data.ServiceType.WebSession:
                    s = @"WebSession";
                    break;
                case global::Galrotro.Data.ServiceType.WLAN:
                    s = @"WLAN";
                    break;
                case global::Galrotro.Data.ServiceType.Lan:
                    s = @"Lan";
                    break;
                case global::Galrotro.Data.ServiceType.DialUp:
                    s = @"DialUp";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.ServiceType");
            }
            return s;
        }
        
        /// <summary>
        /// Named members map directly. Unlike most mappers here, an unnamed value does not throw at
        /// once: it is handed to FromEnum with the name/value table below, which treats the value
        /// as a set of flags.
        /// </summary>
        private string Write49_ToolTipLocation(global::Galrotro.Data.ToolTipLocation v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.ToolTipLocation.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.ToolTipLocation.Ribbon:
                    s = @"Ribbon";
                    break;
                case global::Galrotro.Data.ToolTipLocation.Views:
                    s = @"Views";
                    break;
                default:
                    // Worked example: the value 3 has no case. FromEnum walks the table, passes
                    // over the zero entry None, finds that Ribbon (1) and Views (2) are both
                    // contained in 3, and returns "Ribbon Views". A value with a bit that no entry
                    // covers, such as 4, leaves bits unmatched, and FromEnum throws.
                    s = System.Xml.Serialization.XmlSerializationWriter.FromEnum(((long)(v)), new string[] {
                            @"None",
                            @"Ribbon",
                            @"Views"}, new long[] {
                            0,
                            1,
                            2}, @"Galrotro.Data.ToolTipLocation");
                    break;
            }
            return s;
        }
        
        /// <summary>
        /// Two named views; any other value throws.
        /// </summary>
        private string Write48_StartupWindowType(global::Galrotro.Data.StartupWindowType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.StartupWindowType.StandardView:
                    s = @"StandardView";
                    break;
                case global::Galrotro.Data.StartupWindowType.AdvancedView:
                    s = @"AdvancedView";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.StartupWindowType");
            }
            return s;
        }
        
        /// <summary>
        /// Maps QualaliaExitMode to its name. Any value outside the seven members throws.
        /// </summary>
        private string Write47_QualaliaExitMode(global::Galrotro.Data.QualaliaExitMode v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.QualaliaExitMode.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.QualaliaExitMode.ApplicationExit:
                    s = @"ApplicationExit";
                    break;
                case global::Galrotro.Data.QualaliaExitMode.WindowsShutdown:
                    s = @"WindowsShutdown";
                    break;
                case global::Galrotro.Data.QualaliaExitMode.Restart:
                    s = @"Restart";
                    break;
                case global::Galrotro.Data.QualaliaExitMode.InBackground:
                    s = @"InBackground";
                    break;
                case global::Galrotro.Data.QualaliaExitMode.DoNotStartNewInstance:
                    s = @"DoNotStartNewInstance";
                    break;
                case global::Galrotro.Data.QualaliaExitMode.CancelSetupProcess:
                    s = @"CancelSetupProcess";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.QualaliaExitMode");
            }
            return s;
        }
        
        /// <summary>
        /// Maps QualaliaStartMode to its name. Any value outside the five members throws.
        /// </summary>
        private string Write46_QualaliaStartMode(global::Galrotro.Data.QualaliaStartMode v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.QualaliaStartMode.Receiver:
                    s = @"Receiver";
                    break;
                case global::Galrotro.Data.QualaliaStartMode.DoNotStart:
                    s = @"DoNotStart";
                    break;
                case global::Galrotro.Data.QualaliaStartMode.InBackground:
                    s = @"InBackground";
                    break;
                case global::Galrotro.Data.QualaliaStartMode.InBackgroundRestart:
                    s = @"InBackgroundRestart";
                    break;
                case global::Galrotro.Data.QualaliaStartMode.ShowGUI:
                    s = @"ShowGUI";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.QualaliaStartMode");
            }
            return s;
        }
        
        /// <summary>
        /// Writes six integer optimisation settings as child elements in a fixed order. They are
        /// plain ints with no range check, so a value such as 150 or -1 is written unchanged.
        /// </summary>
        private void Write45_OptimisationProfile(string n, string ns, global::Galrotro.Data.MobileConnectProfile.OptimisationProfile o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.MobileConnectProfile.OptimisationProfile))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"OptimisationProfile", @"");
            }
            // OptImageQuality comes first, followed by the five content-type settings.
            this.WriteElementStringRaw(@"OptImageQuality", @"", System.Xml.XmlConvert.ToString(((int)(o.OptImageQuality))));
            this.WriteElementStringRaw(@"Video", @"", System.Xml.XmlConvert.ToString(((int)(o.Video))));
            this.WriteElementStringRaw(@"Images", @"", System.Xml.XmlConvert.ToString(((int)(o.Images))));
            this.WriteElementStringRaw(@"Audio", @"", System.Xml.XmlConvert.ToString(((int)(o.Audio))));
            this.WriteElementStringRaw(@"Applets", @"", System.Xml.XmlConvert.ToString(((int)(o.Applets))));
            this.WriteElementStringRaw(@"Animation", @"", System.Xml.XmlConvert.ToString(((int)(o.Animation))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes notification and prompt flags as child elements. NotificationBehaviour is the
        /// only enum among them; every other child is a lowercase boolean written raw.
        /// </summary>
        private void Write44_Notifications(string n, string ns, global::Galrotro.Data.MobileConnectProfile.Notifications o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.MobileConnectProfile.Notifications))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"Notifications", @"");
            }
            this.WriteElementStringRaw(@"AskDisconnectUnnecessary", @"", System.Xml.XmlConvert.ToString(((bool)(o.AskDisconnectUnnecessary))));
            this.WriteElementStringRaw(@"AskBeforeClosingConnection", @"", System.Xml.XmlConvert.ToString(((bool)(o.AskBeforeClosingConnection))));
            this.WriteElementStringRaw(@"AskBeforeSwitchingConnection", @"", System.Xml.XmlConvert.ToString(((bool)(o.AskBeforeSwitchingConnection))));
            this.WriteElementStringRaw(@"AskBeforeExitingMobileConnection", @"", System.Xml.XmlConvert.ToString(((bool)(o.AskBeforeExitingMobileConnection))));
            this.WriteElementStringRaw(@"AskBeforeConnectRoaming", @"", System.Xml.XmlConvert.ToString(((bool)(o.AskBeforeConnectRoaming))));
            this.WriteElementStringRaw(@"AskBeforeShowingUsageDisclaimer", @"", System.Xml.XmlConvert.ToString(((bool)(o.AskBeforeShowingUsageDisclaimer))));
            // NotificationBehaviour goes through the Show mapper, so its text is Default, Always
            // or Never.
            this.WriteElementString(@"NotificationBehaviour", @"", this.Write43_Show(((global::Galrotro.Data.MobileConnectProfile.Notifications.Show)(o.NotificationBehaviour))));
            this.WriteElementStringRaw(@"ShowHomeZoneNotification", @"", System.Xml.XmlConvert.ToString(((bool)(o.ShowHomeZoneNotification))));
            this.WriteElementStringRaw(@"ShowUltraCardNotification", @"", System.Xml.XmlConvert.ToString(((bool)(o.ShowUltraCardNotification))));
            this.WriteElementStringRaw(@"ShowSuspendModeNotification", @"", System.Xml.XmlConvert.ToString(((bool)(o.ShowSuspendModeNotification))));
            this.WriteElementStringRaw(@"ShowLandingPageAfterConnect", @"", System.Xml.XmlConvert.ToString(((bool)(o.ShowLandingPageAfterConnect))));
            this.WriteElementStringRaw(@"ShowLandingPageAfterConnectVisible", @"", System.Xml.XmlConvert.ToString(((bool)(o.ShowLandingPageAfterConnectVisible))));
            this.WriteElementStringRaw(@"ShowLandingPageAfterConnectWebpage", @"", System.Xml.XmlConvert.ToString(((bool)(o.ShowLandingPageAfterConnectWebpage))));
            this.WriteElementStringRaw(@"WlanNotPresent", @"", System.Xml.XmlConvert.ToString(((bool)(o.WlanNotPresent))));
            this.WriteElementStringRaw(@"WAUWarning", @"", System.Xml.XmlConvert.ToString(((bool)(o.WAUWarning))));
            this.WriteElementStringRaw(@"AskBeforeSwitchingAbcBehaviour", @"", System.Xml.XmlConvert.ToString(((bool)(o.AskBeforeSwitchingAbcBehaviour))));
            this.WriteElementStringRaw(@"ShowDisconnectingAutomaticWiFiBehaviour", @"", System.Xml.XmlConvert.ToString(((bool)(o.ShowDisconnectingAutomaticWiFiBehaviour))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Three named values; any other value throws.
        /// </summary>
        private string Write43_Show(global::Galrotro.Data.MobileConnectProfile.Notifications.Show v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.MobileConnectProfile.Notifications.Show.Default:
                    s = @"Default";
                    break;
                case global::Galrotro.Data.MobileConnectProfile.Notifications.Show.Always:
                    s = @"Always";
                    break;
                case global::Galrotro.Data.MobileConnectProfile.Notifications.Show.Never:
                    s = @"Never";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.MobileConnectProfile.Notifications.Show");
            }
            return s;
        }
        
        /// <summary>
        /// Writes a single Locks child that holds the lock mode text. Because LockMode is mapped
        /// with flag decomposition, this one element can list several locks separated by spaces.
        /// </summary>
        private void Write42_LockSettings(string n, string ns, global::Galrotro.Data.MobileConnectProfile.LockSettings o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.MobileConnectProfile.LockSettings))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"LockSettings", @"");
            }
            // The child has the same name as the element the profile writer opens for this object,
            // so the output nests a Locks element inside a Locks element.
            this.WriteElementString(@"Locks", @"", this.Write41_LockMode(((global::Galrotro.Data.LockMode)(o.Locks))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Each named member, All included, has its own case and maps to its own name. Any other
        /// value, typically a combination of locks, falls through to FromEnum below.
        /// </summary>
        private string Write41_LockMode(global::Galrotro.Data.LockMode v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.LockMode.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.LockMode.Startup:
                    s = @"Startup";
                    break;
                case global::Galrotro.Data.LockMode.Standby:
                    s = @"Standby";
                    break;
                case global::Galrotro.Data.LockMode.Notification:
                    s = @"Notification";
                    break;
                case global::Galrotro.Data.LockMode.Updates:
                    s = @"Updates";
                    break;
                case global::Galrotro.Data.LockMode.Language:
                    s = @"Language";
                    break;
                case global::Galrotro.Data.LockMode.ConnectionDisplay:
                    s = @"ConnectionDisplay";
                    break;
                case global::Galrotro.Data.LockMode.Usage:
                    s = @"Usage";
                    break;
                case global::Galrotro.Data.LockMode.AccountType:
                    s = @"AccountType";
                    break;
                case global::Galrotro.Data.LockMode.VPNsettings:
                    s = @"VPNsettings";
                    break;
                case global::Galrotro.Data.LockMode.ManageConnections:
                    s = @"ManageConnections";
                    break;
                case global::Galrotro.Data.LockMode.ManageDevices:
                    s = @"ManageDevices";
                    break;
                case global::Galrotro.Data.LockMode.Optimisation:
                    s = @"Optimisation";
                    break;
                case global::Galrotro.Data.LockMode.CustomProgram:
                    s = @"CustomProgram";
                    break;
                case global::Galrotro.Data.LockMode.ApplicationConflicts:
                    s = @"ApplicationConflicts";
                    break;
                case global::Galrotro.Data.LockMode.All:
                    s = @"All";
                    break;
                default:
                    // Worked example: Startup combined with Standby is 3, which has no case.
                    // FromEnum passes over the zero entry, matches Startup (1) and Standby (2),
                    // and returns "Startup Standby". All is contained only in 16383, which has its
                    // own case, so a combination never also gains the name All. A value with a bit
                    // above the listed ones, such as 16384, leaves bits unmatched and throws.
                    s = System.Xml.Serialization.XmlSerializationWriter.FromEnum(((long)(v)), new string[] {
                            @"None",
                            @"Startup",
                            @"Standby",
                            @"Notification",
                            @"Updates",
                            @"Language",
                            @"ConnectionDisplay",
                            @"Usage",
                            @"AccountType",
                            @"VPNsettings",
                            @"ManageConnections",
                            @"ManageDevices",
                            @"Optimisation",
                            @"CustomProgram",
                            @"ApplicationConflicts",
                            @"All"}, new long[] {
                            0,
                            1,
                            2,
                            4,
                            8,
                            16,
                            32,
                            64,
                            128,
                            256,
                            512,
                            1024,
                            2048,
                            4096,
                            8192,
                            16383}, @"Galrotro.Data.LockMode");
                    break;
            }
            return s;
        }
        
        /// <summary>
        /// Writes the update schedule as an Update element holding the mode name, followed by the
        /// last access and last update dates as raw dateTime text.
        /// </summary>
        private void Write40_Updates(string n, string ns, global::Galrotro.Data.MobileConnectProfile.Updates o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.MobileConnectProfile.Updates))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"Updates", @"");
            }
            // The mapper runs before the element is started, so an unnamed mode throws with no
            // Update element written.
            this.WriteElementString(@"Update", @"", this.Write39_UpdateMode(((global::Galrotro.Base.Contracts.UpdateMode)(o.Update))));
            // The two dates are written independently; nothing here requires LastUpdateDate to
            // follow LastAccessDate.
            this.WriteElementStringRaw(@"LastAccessDate", @"", System.Xml.Serialization.XmlSerializationWriter.FromDateTime(((global::System.DateTime)(o.LastAccessDate))));
            this.WriteElementStringRaw(@"LastUpdateDate", @"", System.Xml.Serialization.XmlSerializationWriter.FromDateTime(((global::System.DateTime)(o.LastUpdateDate))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Four named schedules; any other value throws.
        /// </summary>
        private string Write39_UpdateMode(global::Galrotro.Base.Contracts.UpdateMode v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.UpdateMode.Never:
                    s = @"Never";
                    break;
                case global::Galrotro.Base.Contracts.UpdateMode.Daily:
                    s = @"Daily";
                    break;
                case global::Galrotro.Base.Contracts.UpdateMode.Weekly:
                    s = @"Weekly";
                    break;
                case global::Galrotro.Base.Contracts.UpdateMode.Monthly:
                    s = @"Monthly";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Base.Contracts.UpdateMode");
            }
            return s;
        }
        
        /// <summary>
        /// Writes VPN and proxy settings: six proxy attributes first, then child elements for the
        /// location, parameters and executables, the per-client Use flags, the per-client
        /// connection names and two trailing flags. Strings use the escaping writer and are left
        /// out when null, while booleans use the raw writer and always appear.
        /// </summary>
        private void Write38_VpnDef(string n, string ns, global::Galrotro.Data.MobileConnectProfile.VpnDef o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.MobileConnectProfile.VpnDef))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"VpnDef", @"");
            }
            // The proxy settings are all attributes, so they come before every child element
            // below.
            this.WriteAttribute(@"ManualProxy", @"", System.Xml.XmlConvert.ToString(((bool)(o.ManualProxy))));
            this.WriteAttribute(@"Proxy", @"", ((string)(o.Proxy)));
            // Port is an int written as plain digits, for example 8080, with no range check.
            this.WriteAttribute(@"Port", @"", System.Xml.XmlConvert.ToString(((int)(o.Port))));
            this.WriteAttribute(@"Bypass", @"", System.Xml.XmlConvert.ToString(((bool)(o.Bypass))));
            this.WriteAttribute(@"Script", @"", ((string)(o.Script)));
            this.WriteAttribute(@"NoProxyWhenNoVPN", @"", System.Xml.XmlConvert.ToString(((bool)(o.NoProxyWhenNoVPN))));
            // Location, VpnParam and the two executable paths are text elements, each left out
            // when null.
            this.WriteElementString(@"Location", @"", ((string)(o.Location)));
            this.WriteElementString(@"VpnParam", @"", ((string)(o.VpnParam)));
            this.WriteElementString(@"CiscoExec", @"", ((string)(o.CiscoExec)));
            this.WriteElementString(@"CheckpointExec", @"", ((string)(o.CheckpointExec)));
            // The Use flags are written as one run, and the VpnName strings below as another run
            // in a different client order, so a client's flag and name are not adjacent in the
            // output.
            this.WriteElementStringRaw(@"UseMsVPN", @"", System.Xml.XmlConvert.ToString(((bool)(o.UseMsVPN))));
            this.WriteElementStringRaw(@"UseCiscoVPN", @"", System.Xml.XmlConvert.ToString(((bool)(o.UseCiscoVPN))));
            this.WriteElementStringRaw(@"UseCiscoAnyConnectVPN", @"", System.Xml.XmlConvert.ToString(((bool)(o.UseCiscoAnyConnectVPN))));
            this.WriteElementStringRaw(@"UseF5NetworksVPN", @"", System.Xml.XmlConvert.ToString(((bool)(o.UseF5NetworksVPN))));
            this.WriteElementStringRaw(@"UseNcpVPN", @"", System.Xml.XmlConvert.ToString(((bool)(o.UseNcpVPN))));
            this.WriteElementStringRaw(@"UseNortelVPN", @"", System.Xml.XmlConvert.ToString(((bool)(o.UseNortelVPN))));
            this.WriteElementStringRaw(@"UseSonicWallAventailVPN", @"", System.Xml.XmlConvert.ToString(((bool)(o.UseSonicWallAventailVPN))));
            this.WriteElementStringRaw(@"UseOtherVPN", @"", System.Xml.XmlConvert.ToString(((bool)(o.UseOtherVPN))));
            this.WriteElementStringRaw(@"UseCheckpointVPN", @"", System.Xml.XmlConvert.ToString(((bool)(o.UseCheckpointVPN))));
            this.WriteElementStringRaw(@"UseFortinetVPN", @"", System.Xml.XmlConvert.ToString(((bool)(o.UseFortinetVPN))));
            // These names follow their own order: Ms, Checkpoint, Fortinet, then the rest. Adding
            // a client means placing both its flag and its name explicitly.
            this.WriteElementString(@"MsVpnName", @"", ((string)(o.MsVpnName)));
            this.WriteElementString(@"CheckpointVpnName", @"", ((string)(o.CheckpointVpnName)));
            this.WriteElementString(@"FortinetVpnName", @"", ((string)(o.FortinetVpnName)));
            this.WriteElementString(@"CiscoAnyConnectVpnName", @"", ((string)(o.CiscoAnyConnectVpnName)));
            this.WriteElementString(@"F5NetworksVpnName", @"", ((string)(o.F5NetworksVpnName)));
            this.WriteElementString(@"NcpVpnName", @"", ((string)(o.NcpVpnName)));
            this.WriteElementString(@"NortelVpnName", @"", ((string)(o.NortelVpnName)));
            this.WriteElementString(@"SonicWallAventailVpnName", @"", ((string)(o.SonicWallAventailVpnName)));
            this.WriteElementStringRaw(@"VpnAutoDisconnect", @"", System.Xml.XmlConvert.ToString(((bool)(o.VpnAutoDisconnect))));
            this.WriteElementStringRaw(@"VpnShortcut", @"", System.Xml.XmlConvert.ToString(((bool)(o.VpnShortcut))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// User program buttons as repeated QualaliaProgram elements, in list order, with no wrapper
        /// beyond UserButtons.
        /// </summary>
        private void Write37_QualaliaPrograms(string n, string ns, global::Galrotro.Data.QualaliaPrograms o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.QualaliaPrograms))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"QualaliaPrograms", @"");
            }
            global::System.Collections.Generic.List<global::Galrotro.Data.QualaliaProgram> a7 = ((global::System.Collections.Generic.List<global::Galrotro.Data.QualaliaProgram>)(o.ProgramList));
            if ((a7 != null)) {
                for (int ia = 0; (ia < a7.Count); ia++) {
                    // The item element is named QualaliaProgram, like its type. Each item is
                    // written with needType false, so only exact instances are accepted.
                    this.Write36_QualaliaProgram(@"QualaliaProgram", @"", ((global::Galrotro.Data.QualaliaProgram)(a7[ia])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one user program entry: eleven attributes (the name, three enum settings, flags
        /// and the index I), then five text elements, then the localisations, the plugin and the
        /// NotExist property bag as nested elements, each omitted when null.
        /// </summary>
        private void Write36_QualaliaProgram(string n, string ns, global::Galrotro.Data.QualaliaProgram o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.QualaliaProgram))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"QualaliaProgram", @"");
            }
            this.WriteAttribute(@"Name", @"", ((string)(o.Name)));
            // Reminder, Mode and Type are read from ConnectivityReminder, Mode and ProgramType
            // respectively. Each has its own mapper that throws on unnamed values.
            this.WriteAttribute(@"Reminder", @"", this.Write26_Reminder(((global::Galrotro.Data.Reminder)(o.ConnectivityReminder))));
            this.WriteAttribute(@"Mode", @"", this.Write27_StartModus(((global::Galrotro.Data.StartModus)(o.Mode))));
            this.WriteAttribute(@"Type", @"", this.Write28_ApplicationType(((global::Galrotro.Data.ApplicationType)(o.ProgramType))));
            this.WriteAttribute(@"Minimize", @"", System.Xml.XmlConvert.ToString(((bool)(o.Minimize))));
            this.WriteAttribute(@"InToolbar", @"", System.Xml.XmlConvert.ToString(((bool)(o.InToolbar))));
            this.WriteAttribute(@"Once", @"", System.Xml.XmlConvert.ToString(((bool)(o.StartOnlyOnce))));
            this.WriteAttribute(@"I", @"", System.Xml.XmlConvert.ToString(((int)(o.Index))));
            this.WriteAttribute(@"Editable", @"", System.Xml.XmlConvert.ToString(((bool)(o.Editable))));
            this.WriteAttribute(@"Removeable", @"", System.Xml.XmlConvert.ToString(((bool)(o.Removeable))));
            this.WriteAttribute(@"IsOPCO", @"", System.Xml.XmlConvert.ToString(((bool)(o.IsOPCO))));
            // The five text elements that follow are each omitted when null and escaped when
            // present.
            this.WriteElementString(@"Path", @"", ((string)(o.Path)));
            this.WriteElementString(@"Param", @"", ((string)(o.Param)));
            this.WriteElementString(@"Text", @"", ((string)(o.Text)));
            this.WriteElementString(@"Tooltip", @"", ((string)(o.Tooltip)));
            this.WriteElementString(@"Image", @"", ((string)(o.Image)));
            // Locs is the wrapper for the localisation entries and is skipped when null.
            this.Write30_Localisations(@"Locs", @"", ((global::Galrotro.Data.Localisations)(o.Locs)), false, false);
            // Plugin is a single nested object, not a list.
            this.Write33_QualaliaPlugin(@"Plugin", @"", ((global::Galrotro.Data.QualaliaPlugin)(o.Plugin)), false, false);
            // NotExist reuses the generic property bag writer under its own element name.
            this.Write35_GenericProperties(@"NotExist", @"", ((global::Galrotro.Data.GenericProperties)(o.NotExist)), false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes plugin metadata: Name, StartMode, UI (from HasUI), ActivateIn and EventID as
        /// attributes, then Path and Param as text elements, each text element left out when null.
        /// </summary>
        private void Write33_QualaliaPlugin(string n, string ns, global::Galrotro.Data.QualaliaPlugin o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.QualaliaPlugin))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"QualaliaPlugin", @"");
            }
            this.WriteAttribute(@"Name", @"", ((string)(o.Name)));
            // StartMode maps one trigger event; a combined or unknown value throws.
            this.WriteAttribute(@"StartMode", @"", this.Write31_StartPlugin(((global::Galrotro.Data.StartPlugin)(o.StartMode))));
            this.WriteAttribute(@"UI", @"", System.Xml.XmlConvert.ToString(((bool)(o.HasUI))));
            this.WriteAttribute(@"ActivateIn", @"", this.Write32_Host(((global::Galrotro.Base.Contracts.Host)(o.ActivateIn))));
            // EventID is a string attribute and is omitted when null.
            this.WriteAttribute(@"EventID", @"", ((string)(o.EventID)));
            // Path and Param appear as elements here, as they do in the program entry that
            // contains the plugin.
            this.WriteElementString(@"Path", @"", ((string)(o.Path)));
            this.WriteElementString(@"Param", @"", ((string)(o.Param)));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Four named hosts. Both has a case of its own rather than being a combined value, and
        /// anything else throws.
        /// </summary>
        private string Write32_Host(global::Galrotro.Base.Contracts.Host v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Base.Contracts.Host.Never:
                    s = @"Never";
                    break;
                case global::Galrotro.Base.Contracts.Host.MobileConnect:
                    s = @"MobileConnect";
                    break;
                case global::Galrotro.Base.Contracts.Host.SMS:
                    s = @"SMS";
                    break;
                case global::Galrotro.Base.Contracts.Host.Both:
                    s = @"Both";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Base.Contracts.Host");
            }
            return s;
        }
        
        /// <summary>
        /// Eighteen named trigger events, each written as its own name. There is no flag handling,
        /// so only a value equal to one named member can be written; anything else throws.
        /// </summary>
        private string Write31_StartPlugin(global::Galrotro.Data.StartPlugin v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.StartPlugin.Never:
                    s = @"Never";
                    break;
                case global::Galrotro.Data.StartPlugin.OnStart:
                    s = @"OnStart";
                    break;
                case global::Galrotro.Data.StartPlugin.OnExit:
                    s = @"OnExit";
                    break;
                case global::Galrotro.Data.StartPlugin.ShowModalDialog:
                    s = @"ShowModalDialog";
                    break;
                case global::Galrotro.Data.StartPlugin.OnAccountChanged:
                    s = @"OnAccountChanged";
                    break;
                case global::Galrotro.Data.StartPlugin.BeforeConnect:
                    s = @"BeforeConnect";
                    break;
                case global::Galrotro.Data.StartPlugin.OnConnected:
                    s = @"OnConnected";
                    break;
                case global::Galrotro.Data.StartPlugin.BeforeDisconnect:
                    s = @"BeforeDisconnect";
                    break;
                case global::Galrotro.Data.StartPlugin.OnDisconnected:
                    s = @"OnDisconnected";
                    break;
                case global::Galrotro.Data.StartPlugin.OnMisaliaError:
                    s = @"OnMisaliaError";
                    break;
                case global::Galrotro.Data.StartPlugin.OnOpcoChanged:
                    s = @"OnOpcoChanged";
                    break;
                case global::Galrotro.Data.StartPlugin.OnNetworkAttach:
                    s = @"OnNetworkAttach";
                    break;
                case global::Galrotro.Data.StartPlugin.OnCurrentDevice:
                    s = @"OnCurrentDevice";
                    break;
                case global::Galrotro.Data.StartPlugin.OnDeviceDetected:
                    s = @"OnDeviceDetected";
                    break;
                case global::Galrotro.Data.StartPlugin.OnLacChanged:
                    s = @"OnLacChanged";
                    break;
                case global::Galrotro.Data.StartPlugin.OnCellChanged:
                    s = @"OnCellChanged";
                    break;
                case global::Galrotro.Data.StartPlugin.OnAbcSwitchingMode:
                    s = @"OnAbcSwitchingMode";
                    break;
                case global::Galrotro.Data.StartPlugin.OnRegistryChanged:
                    s = @"OnRegistryChanged";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.StartPlugin");
            }
            return s;
        }
        
        /// <summary>
        /// Writes the localisation list as repeated Loc elements, unwrapped, in list order, under
        /// the element named by the caller.
        /// </summary>
        private void Write30_Localisations(string n, string ns, global::Galrotro.Data.Localisations o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.Localisations))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"Localisations", @"");
            }
            global::System.Collections.Generic.List<global::Galrotro.Data.Localisation> a7 = ((global::System.Collections.Generic.List<global::Galrotro.Data.Localisation>)(o.LocList));
            if ((a7 != null)) {
                for (int ia = 0; (ia < a7.Count); ia++) {
                    this.Write29_Localisation(@"Loc", @"", ((global::Galrotro.Data.Localisation)(a7[ia])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes Lang (from Language), Id and Text as attributes, each omitted on its own when
        /// null.
        /// </summary>
        private void Write29_Localisation(string n, string ns, global::Galrotro.Data.Localisation o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.Localisation))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"Localisation", @"");
            }
            // The attribute is named Lang, while the property it reads is Language.
            this.WriteAttribute(@"Lang", @"", ((string)(o.Language)));
            this.WriteAttribute(@"Id", @"", ((string)(o.Id)));
            this.WriteAttribute(@"Text", @"", ((string)(o.Text)));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Seven named program kinds; unnamed values throw.
        /// </summary>
        private string Write28_ApplicationType(global::Galrotro.Data.ApplicationType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.ApplicationType.Unknown:
                    s = @"Unknown";
                    break;
                case global::Galrotro.Data.ApplicationType.SmsApplication:
                    s = @"SmsApplication";
                    break;
                case global::Galrotro.Data.ApplicationType.VpnClient:
                    s = @"VpnClient";
                    break;
                case global::Galrotro.Data.ApplicationType.WlanClient:
                    s = @"WlanClient";
                    break;
                case global::Galrotro.Data.ApplicationType.VoiceClient:
                    s = @"VoiceClient";
                    break;
                case global::Galrotro.Data.ApplicationType.Prepay:
                    s = @"Prepay";
                    break;
                case global::Galrotro.Data.ApplicationType.Contract:
                    s = @"Contract";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.ApplicationType");
            }
            return s;
        }
        
        /// <summary>
        /// Eleven named start modes. Several names also occur in the plugin triggers, but this is a
        /// separate enum with its own mapper, and its unnamed values throw.
        /// </summary>
        private string Write27_StartModus(global::Galrotro.Data.StartModus v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.StartModus.Never:
                    s = @"Never";
                    break;
                case global::Galrotro.Data.StartModus.Manual:
                    s = @"Manual";
                    break;
                case global::Galrotro.Data.StartModus.BeforeConnect:
                    s = @"BeforeConnect";
                    break;
                case global::Galrotro.Data.StartModus.OnConnected:
                    s = @"OnConnected";
                    break;
                case global::Galrotro.Data.StartModus.BeforeDisconnect:
                    s = @"BeforeDisconnect";
                    break;
                case global::Galrotro.Data.StartModus.OnDisconnected:
                    s = @"OnDisconnected";
                    break;
                case global::Galrotro.Data.StartModus.OnStart:
                    s = @"OnStart";
                    break;
                case global::Galrotro.Data.StartModus.OnExit:
                    s = @"OnExit";
                    break;
                case global::Galrotro.Data.StartModus.ManualPluginSync:
                    s = @"ManualPluginSync";
                    break;
                case global::Galrotro.Data.StartModus.ManualPluginAsync:
                    s = @"ManualPluginAsync";
                    break;
                case global::Galrotro.Data.StartModus.OnMisaliaError:
                    s = @"OnMisaliaError";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.StartModus");
            }
            return s;
        }
        
        /// <summary>
        /// None, Attached or Connected; anything else throws.
        /// </summary>
        private string Write26_Reminder(global::Galrotro.Data.Reminder v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.Reminder.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.Reminder.Attached:
                    s = @"Attached";
                    break;
                case global::Galrotro.Data.Reminder.Connected:
                    s = @"Connected";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.Reminder");
            }
            return s;
        }
        
        /// <summary>
        /// Writes the creation date as raw dateTime text, then the free-text VersionInfo through
        /// the escaping writer. VersionInfo is dropped when null.
        /// </summary>
        private void Write25_BuildVersion(string n, string ns, global::Galrotro.Data.BuildVersion o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.BuildVersion))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"BuildVersion", @"");
            }
            // CreationDate is a value type, so this element is always present.
            this.WriteElementStringRaw(@"CreationDate", @"", System.Xml.Serialization.XmlSerializationWriter.FromDateTime(((global::System.DateTime)(o.CreationDate))));
            this.WriteElementString(@"VersionInfo", @"", ((string)(o.VersionInfo)));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the WLAN device list: DefaultId as a Default attribute, then one WlanDevice
        /// element per device.
        /// </summary>
        private void Write24_WlanDevices(string n, string ns, global::Galrotro.Data.WlanDevices o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.WlanDevices))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"WlanDevices", @"");
            }
            // Default is written as a plain number and is not checked against the Ids of the
            // devices below.
            this.WriteAttribute(@"Default", @"", System.Xml.XmlConvert.ToString(((int)(o.DefaultId))));
            global::System.Collections.Generic.List<global::Galrotro.Data.WlanDevice> b = ((global::System.Collections.Generic.List<global::Galrotro.Data.WlanDevice>)(o.Devices));
            if ((b != null)) {
                for (int ia = 0; (ia < b.Count); ia++) {
                    this.Write23_WlanDevice(@"WlanDevice", @"", ((global::Galrotro.Data.WlanDevice)(b[ia])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes Id and Name attributes, then one WlanProfile element per profile. Profiles here
        /// go straight to the WlanProfile writer with needType false, so no xsi:type appears on
        /// them.
        /// </summary>
        private void Write23_WlanDevice(string n, string ns, global::Galrotro.Data.WlanDevice o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.WlanDevice))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"WlanDevice", @"");
            }
            this.WriteAttribute(@"Id", @"", System.Xml.XmlConvert.ToString(((int)(o.Id))));
            this.WriteAttribute(@"Name", @"", ((string)(o.Name)));
            // A null ProfileList leaves the device element without children.
            global::System.Collections.Generic.List<global::Galrotro.Data.WlanProfile> b = ((global::System.Collections.Generic.List<global::Galrotro.Data.WlanProfile>)(o.ProfileList));
            if ((b != null)) {
                for (int ia = 0; (ia < b.Count); ia++) {
                    this.Write22_WlanProfile(@"WlanProfile", @"", ((global::Galrotro.Data.WlanProfile)(b[ia])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a WLAN profile: the Name, AutoVPN, Preferred and Authentication attributes, then
        /// the optional WISPr child. It is reached in two ways: directly for the profiles of a WLAN
        /// device (needType false), and from the Profile writer for a WlanProfile found in the LAN
        /// list (needType true, which adds xsi:type="WlanProfile").
        /// </summary>
        private void Write22_WlanProfile(string n, string ns, global::Galrotro.Data.WlanProfile o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.WlanProfile))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"WlanProfile", @"");
            }
            this.WriteAttribute(@"Name", @"", ((string)(o.Name)));
            this.WriteAttribute(@"AutoVPN", @"", System.Xml.XmlConvert.ToString(((bool)(o.AutoVPN))));
            // Preferred is three-state: No, Yes or Locked.
            this.WriteAttribute(@"Preferred", @"", this.Write17_NoYesLocked(((global::Galrotro.Data.NoYesLocked)(o.Preferred))));
            this.WriteAttribute(@"Authentication", @"", this.Write18_WlanAuthentication(((global::Galrotro.Data.WlanAuthentication)(o.Authentication))));
            // WISPr is written after all attributes and is omitted when null, whatever the
            // Authentication value.
            this.Write21_WISPrData(@"WISPr", @"", ((global::Galrotro.Data.WISPrData)(o.WISPr)), false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the Authentication and Login attributes and an optional ServerCertificate child.
        /// </summary>
        private void Write21_WISPrData(string n, string ns, global::Galrotro.Data.WISPrData o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.WISPrData))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"WISPrData", @"");
            }
            // Uses the same mapper as the profile's own Authentication attribute; the two values
            // are written independently.
            this.WriteAttribute(@"Authentication", @"", this.Write18_WlanAuthentication(((global::Galrotro.Data.WlanAuthentication)(o.Authentication))));
            this.WriteAttribute(@"Login", @"", ((string)(o.Login)));
            // ServerCertificate is left out when null.
            this.Write20_ServerCertificateData(@"ServerCertificate", @"", ((global::Galrotro.Data.ServerCertificateData)(o.ServerCertificate)), false, false);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes Fingerprint and PublicKey as string attributes, each omitted when null. The
        /// values are written as given, with no format check.
        /// </summary>
        private void Write20_ServerCertificateData(string n, string ns, global::Galrotro.Data.ServerCertificateData o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.ServerCertificateData))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"ServerCertificateData", @"");
            }
            // Attribute escaping covers any quotes or ampersands in these strings.
            this.WriteAttribute(@"Fingerprint", @"", ((string)(o.Fingerprint)));
            this.WriteAttribute(@"PublicKey", @"", ((string)(o.PublicKey)));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Only None and WISPr are named; any other value throws.
        /// </summary>
        private string Write18_WlanAuthentication(global::Galrotro.Data.WlanAuthentication v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.WlanAuthentication.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.WlanAuthentication.WISPr:
                    s = @"WISPr";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.WlanAuthentication");
            }
            return s;
        }
        
        /// <summary>
        /// Three states; any other value throws.
        /// </summary>
        private string Write17_NoYesLocked(global::Galrotro.Data.NoYesLocked v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.NoYesLocked.No:
                    s = @"No";
                    break;
                case global::Galrotro.Data.NoYesLocked.Yes:
                    s = @"Yes";
                    break;
                case global::Galrotro.Data.NoYesLocked.Locked:
                    s = @"Locked";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.NoYesLocked");
            }
            return s;
        }
        
        /// <summary>
        /// Writes the LAN profile list: the DefaultAutoVPN attribute, then one LanProfile element
        /// per entry. Entries go through the Profile writer, which also accepts WlanProfile
        /// instances.
        /// </summary>
        private void Write16_LanProfiles(string n, string ns, global::Galrotro.Data.LanProfiles o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.LanProfiles))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"LanProfiles", @"");
            }
            // DefaultAutoVPN is an attribute, so it comes before the profile elements.
            this.WriteAttribute(@"DefaultAutoVPN", @"", System.Xml.XmlConvert.ToString(((bool)(o.DefaultAutoVPN))));
            global::System.Collections.Generic.List<global::Galrotro.Data.Profile> b = ((global::System.Collections.Generic.List<global::Galrotro.Data.Profile>)(o.ProfileList));
            if ((b != null)) {
                for (int ia = 0; (ia < b.Count); ia++) {
                    this.Write15_Profile(@"LanProfile", @"", ((global::Galrotro.Data.Profile)(b[ia])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a plain Profile as Name and AutoVPN attributes, or hands a WlanProfile on to that
        /// type's writer.
        /// </summary>
        private void Write15_Profile(string n, string ns, global::Galrotro.Data.Profile o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.Profile))) {
                    // A WlanProfile in the LAN list is written by its own writer with needType
                    // true. It still appears as a LanProfile element, but carries
                    // xsi:type="WlanProfile" and the extra WLAN attributes.
                    if ((t == typeof(global::Galrotro.Data.WlanProfile))) {
                        // The return keeps the base form from being written a second time.
                        this.Write22_WlanProfile(n, ns, ((global::Galrotro.Data.WlanProfile)(o)), isNullable, true);
                        return;
                    }
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"Profile", @"");
            }
            // A plain Profile carries only Name and AutoVPN; Name is left out when null.
            this.WriteAttribute(@"Name", @"", ((string)(o.Name)));
            this.WriteAttribute(@"AutoVPN", @"", System.Xml.XmlConvert.ToString(((bool)(o.AutoVPN))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the SIM card state: the Modified, IMSI and Changed attributes, then one Sim
        /// element per card in list order.
        /// </summary>
        private void Write14_SimCards(string n, string ns, global::Galrotro.Data.SimCards o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.SimCards))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"SimCards", @"");
            }
            // The IMSI attribute here is independent of the IMSI attributes on the individual
            // cards.
            this.WriteAttribute(@"Modified", @"", System.Xml.XmlConvert.ToString(((bool)(o.Modified))));
            this.WriteAttribute(@"IMSI", @"", ((string)(o.IMSI)));
            this.WriteAttribute(@"Changed", @"", System.Xml.XmlConvert.ToString(((bool)(o.Changed))));
            global::System.Collections.Generic.List<global::Galrotro.Data.SimCard> b = ((global::System.Collections.Generic.List<global::Galrotro.Data.SimCard>)(o.SimList));
            if ((b != null)) {
                for (int ia = 0; (ia < b.Count); ia++) {
                    this.Write13_SimCard(@"Sim", @"", ((global::Galrotro.Data.SimCard)(b[ia])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes seven attributes per card. The string ones (IccId, MarketSegment, HomeOpId, IMSI,
        /// OwnNumber) are each omitted when null, while Subscribed and SubscriptionTested always
        /// appear.
        /// </summary>
        private void Write13_SimCard(string n, string ns, global::Galrotro.Data.SimCard o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.SimCard))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"SimCard", @"");
            }
            this.WriteAttribute(@"IccId", @"", ((string)(o.IccId)));
            this.WriteAttribute(@"MarketSegment", @"", ((string)(o.MarketSegment)));
            this.WriteAttribute(@"HomeOpId", @"", ((string)(o.HomeOpId)));
            this.WriteAttribute(@"IMSI", @"", ((string)(o.IMSI)));
            this.WriteAttribute(@"OwnNumber", @"", ((string)(o.OwnNumber)));
            this.WriteAttribute(@"Subscribed", @"", System.Xml.XmlConvert.ToString(((bool)(o.Subscribed))));
            // A SubscriptionTested left at the default DateTime value is still written, as a date
            // like any other.
            this.WriteAttribute(@"SubscriptionTested", @"", System.Xml.Serialization.XmlSerializationWriter.FromDateTime(((global::System.DateTime)(o.SubscriptionTested))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the Modified attribute, then one Wan element per WanDevice in list order.
        /// </summary>
        private void Write12_WanDevices(string n, string ns, global::Galrotro.Data.WanDevices o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.WanDevices))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"WanDevices", @"");
            }
            this.WriteAttribute(@"Modified", @"", System.Xml.XmlConvert.ToString(((bool)(o.Modified))));
            global::System.Collections.Generic.List<global::Galrotro.Data.WanDevice> b = ((global::System.Collections.Generic.List<global::Galrotro.Data.WanDevice>)(o.WanDeviceList));
            if ((b != null)) {
                for (int ia = 0; (ia < b.Count); ia++) {
                    this.Write11_WanDevice(@"Wan", @"", ((global::Galrotro.Data.WanDevice)(b[ia])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a mobile device: Id, Index, IsDefault and LastIMSI as attributes, then nineteen
        /// child elements in a fixed order. Strings use the escaping writer and are omitted when
        /// null, booleans are raw lowercase text, and the four enum-valued children go through
        /// their mappers.
        /// </summary>
        private void Write11_WanDevice(string n, string ns, global::Galrotro.Data.WanDevice o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.WanDevice))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"WanDevice", @"");
            }
            // Id and Index are separate integers, and nothing here relates them.
            this.WriteAttribute(@"Id", @"", System.Xml.XmlConvert.ToString(((int)(o.Id))));
            this.WriteAttribute(@"Index", @"", System.Xml.XmlConvert.ToString(((int)(o.Index))));
            this.WriteAttribute(@"IsDefault", @"", System.Xml.XmlConvert.ToString(((bool)(o.IsDefault))));
            // LastIMSI is the only string attribute and is omitted when null.
            this.WriteAttribute(@"LastIMSI", @"", ((string)(o.LastIMSI)));
            this.WriteElementString(@"ComPort", @"", ((string)(o.ComPort)));
            // Connectivity is mapped before its element starts, so an unnamed value throws with
            // the device element left unfinished.
            this.WriteElementString(@"Connectivity", @"", this.Write8_ConnectivityType(((global::Galrotro.Data.ConnectivityType)(o.Connectivity))));
            this.WriteElementStringRaw(@"DisableOnExit", @"", System.Xml.XmlConvert.ToString(((bool)(o.DisableOnExit))));
            this.WriteElementString(@"DriverVersion", @"", ((string)(o.DriverVersion)));
            this.WriteElementString(@"FirmwareVersion", @"", ((string)(o.FirmwareVersion)));
            this.WriteElementStringRaw(@"EnableOnStart", @"", System.Xml.XmlConvert.ToString(((bool)(o.EnableOnStart))));
            this.WriteElementString(@"HardwareID", @"", ((string)(o.HardwareID)));
            this.WriteElementString(@"IMEI", @"", ((string)(o.IMEI)));
            this.WriteElementStringRaw(@"KeepDisabled", @"", System.Xml.XmlConvert.ToString(((bool)(o.KeepDisabled))));
            this.WriteElementString(@"Manufacturer", @"", ((string)(o.Manufacturer)));
            this.WriteElementString(@"Model", @"", ((string)(o.Model)));
            this.WriteElementString(@"Name", @"", ((string)(o.Name)));
            // PinCode and Pin2Code are written as element text exactly as the object holds them.
            this.WriteElementString(@"PinCode", @"", ((string)(o.PinCode)));
            this.WriteElementString(@"Pin2Code", @"", ((string)(o.Pin2Code)));
            // PreferredConnection and SuppConnPrefs share the flag-capable mapper, so either can
            // hold several preferences as space-separated names.
            this.WriteElementString(@"PreferredConnection", @"", this.Write9_PreferredWanConnection(((global::Galrotro.Data.PreferredWanConnection)(o.PreferredConnection))));
            this.WriteElementStringRaw(@"SavePin", @"", System.Xml.XmlConvert.ToString(((bool)(o.SavePin))));
            this.WriteElementString(@"SuppConnPrefs", @"", this.Write9_PreferredWanConnection(((global::Galrotro.Data.PreferredWanConnection)(o.SuppConnPrefs))));
            // Type uses the DeviceType mapper, which throws on unnamed values.
            this.WriteElementString(@"Type", @"", this.Write10_DeviceType(((global::Galrotro.Data.DeviceType)(o.Type))));
            this.WriteElementStringRaw(@"IsNdis62", @"", System.Xml.XmlConvert.ToString(((bool)(o.IsNdis62))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Eight named device kinds; any other value throws.
        /// </summary>
        private string Write10_DeviceType(global::Galrotro.Data.DeviceType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.DeviceType.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.DeviceType.PCdatacard:
                    s = @"PCdatacard";
                    break;
                case global::Galrotro.Data.DeviceType.MobilePhone:
                    s = @"MobilePhone";
                    break;
                case global::Galrotro.Data.DeviceType.Embedded:
                    s = @"Embedded";
                    break;
                case global::Galrotro.Data.DeviceType.Wlan:
                    s = @"Wlan";
                    break;
                case global::Galrotro.Data.DeviceType.Modem:
                    s = @"Modem";
                    break;
                case global::Galrotro.Data.DeviceType.ISDN:
                    s = @"ISDN";
                    break;
                case global::Galrotro.Data.DeviceType.DialUp:
                    s = @"DialUp";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.DeviceType");
            }
            return s;
        }
        
        /// <summary>
        /// Each named member maps to its own name; any other value falls through to FromEnum and is
        /// broken down into flags.
        /// </summary>
        private string Write9_PreferredWanConnection(global::Galrotro.Data.PreferredWanConnection v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.PreferredWanConnection.NotSupported:
                    s = @"NotSupported";
                    break;
                case global::Galrotro.Data.PreferredWanConnection.Default:
                    s = @"Default";
                    break;
                case global::Galrotro.Data.PreferredWanConnection.GPRSonly:
                    s = @"GPRSonly";
                    break;
                case global::Galrotro.Data.PreferredWanConnection.G3only:
                    s = @"G3only";
                    break;
                case global::Galrotro.Data.PreferredWanConnection.GPRSpreferred:
                    s = @"GPRSpreferred";
                    break;
                case global::Galrotro.Data.PreferredWanConnection.G3preferred:
                    s = @"G3preferred";
                    break;
                case global::Galrotro.Data.PreferredWanConnection.G4G3only:
                    s = @"G4G3only";
                    break;
                case global::Galrotro.Data.PreferredWanConnection.G4only:
                    s = @"G4only";
                    break;
                case global::Galrotro.Data.PreferredWanConnection.G4preferred:
                    s = @"G4preferred";
                    break;
                default:
                    // Worked example: GPRSonly combined with G3only is 6, which has no case.
                    // FromEnum passes over NotSupported (0), skips Default (1) because that bit is
                    // not in 6, matches GPRSonly (2) and G3only (4), and returns "GPRSonly
                    // G3only". A value with a bit above 128, such as 256, leaves bits unmatched
                    // and throws.
                    s = System.Xml.Serialization.XmlSerializationWriter.FromEnum(((long)(v)), new string[] {
                            @"NotSupported",
                            @"Default",
                            @"GPRSonly",
                            @"G3only",
                            @"GPRSpreferred",
                            @"G3preferred",
                            @"G4G3only",
                            @"G4only",
                            @"G4preferred"}, new long[] {
                            0,
                            1,
                            2,
                            4,
                            8,
                            16,
                            32,
                            64,
                            128}, @"Galrotro.Data.PreferredWanConnection");
                    break;
            }
            return s;
        }
        
        /// <summary>
        /// Seven named connection kinds; any other value throws.
        /// </summary>
        private string Write8_ConnectivityType(global::Galrotro.Data.ConnectivityType v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.ConnectivityType.Unknown:
                    s = @"Unknown";
                    break;
                case global::Galrotro.Data.ConnectivityType.PCMCIA:
                    s = @"PCMCIA";
                    break;
                case global::Galrotro.Data.ConnectivityType.Embedded:
                    s = @"Embedded";
                    break;
                case global::Galrotro.Data.ConnectivityType.Bluetooth:
                    s = @"Bluetooth";
                    break;
                case global::Galrotro.Data.ConnectivityType.Irda:
                    s = @"Irda";
                    break;
                case global::Galrotro.Data.ConnectivityType.Serial:
                    s = @"Serial";
                    break;
                case global::Galrotro.Data.ConnectivityType.USB:
                    s = @"USB";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.ConnectivityType");
            }
            return s;
        }
        
        /// <summary>
        /// Writes the Modified attribute, the IdCounter element, then one ConnectionPreference
        /// element per entry. IdCounter is written before the entries and is not compared with
        /// their PreferenceId values.
        /// </summary>
        private void Write7_ConnectionPreferences(string n, string ns, global::Galrotro.Data.ConnectionPreferences o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.ConnectionPreferences))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"ConnectionPreferences", @"");
            }
            this.WriteAttribute(@"Modified", @"", System.Xml.XmlConvert.ToString(((bool)(o.Modified))));
            // IdCounter is an int written as plain digits.
            this.WriteElementStringRaw(@"IdCounter", @"", System.Xml.XmlConvert.ToString(((int)(o.IdCounter))));
            // A null ConnectionSettingsList writes no entries.
            global::System.Collections.Generic.List<global::Galrotro.Data.ConnectionPreference> b = ((global::System.Collections.Generic.List<global::Galrotro.Data.ConnectionPreference>)(o.ConnectionSettingsList));
            if ((b != null)) {
                for (int ia = 0; (ia < b.Count); ia++) {
                    this.Write6_ConnectionPreference(@"ConnectionPreference", @"", ((global::Galrotro.Data.ConnectionPreference)(b[ia])), false, false);
                }
            }
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one APN setup: APN (from ApnName), Pass and User as attributes, then a long fixed
        /// run of child elements that mixes strings, booleans, four enum settings and the SortOrder
        /// and PreferenceId numbers. Each string is written as held, with XML escaping only, and is
        /// left out when null.
        /// </summary>
        private void Write6_ConnectionPreference(string n, string ns, global::Galrotro.Data.ConnectionPreference o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::Galrotro.Data.ConnectionPreference))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"ConnectionPreference", @"");
            }
            // The APN attribute carries ApnName; Pass and User follow, each omitted when null.
            this.WriteAttribute(@"APN", @"", ((string)(o.ApnName)));
            this.WriteAttribute(@"Pass", @"", ((string)(o.Pass)));
            this.WriteAttribute(@"User", @"", ((string)(o.User)));
            // Account, ConnectionBehaviour, Security and UseWebSession are enums written as
            // element text through their own mappers. Of these, only the Security mapper falls
            // back to FromEnum instead of throwing.
            this.WriteElementString(@"Account", @"", this.Write1_AccountType(((global::Galrotro.Base.Contracts.AccountType)(o.Account))));
            this.WriteElementStringRaw(@"AutoConnectToVPN", @"", System.Xml.XmlConvert.ToString(((bool)(o.AutoConnectToVPN))));
            this.WriteElementString(@"ConnectionBehaviour", @"", this.Write2_ConnectionBehaviour(((global::Galrotro.Data.ConnectionBehaviour)(o.ConnectionBehaviour))));
            this.WriteElementString(@"HomeOpId", @"", ((string)(o.HomeOpId)));
            this.WriteElementString(@"InteractivePass", @"", ((string)(o.InteractivePass)));
            this.WriteElementString(@"InteractiveUser", @"", ((string)(o.InteractiveUser)));
            this.WriteElementString(@"IpAddress", @"", ((string)(o.IpAddress)));
            this.WriteElementString(@"Name", @"", ((string)(o.Name)));
            this.WriteElementString(@"DnsSuffix", @"", ((string)(o.DnsSuffix)));
            this.WriteElementStringRaw(@"NetBios", @"", System.Xml.XmlConvert.ToString(((bool)(o.NetBios))));
            this.WriteElementStringRaw(@"FilePrinterShare", @"", System.Xml.XmlConvert.ToString(((bool)(o.FilePrinterShare))));
            this.WriteElementStringRaw(@"ClientMsNet", @"", System.Xml.XmlConvert.ToString(((bool)(o.ClientMsNet))));
            this.WriteElementString(@"PrimaryDNS", @"", ((string)(o.PrimaryDNS)));
            this.WriteElementString(@"PrimaryWINS", @"", ((string)(o.PrimaryWINS)));
            this.WriteElementStringRaw(@"RememberPassword", @"", System.Xml.XmlConvert.ToString(((bool)(o.RememberPassword))));
            this.WriteElementStringRaw(@"RequestAuthentDetails", @"", System.Xml.XmlConvert.ToString(((bool)(o.RequestAuthentDetails))));
            this.WriteElementString(@"SecondaryDNS", @"", ((string)(o.SecondaryDNS)));
            this.WriteElementString(@"SecondaryWINS", @"", ((string)(o.SecondaryWINS)));
            // Security can come out as several space-separated names when the value is not one of
            // the named members.
            this.WriteElementString(@"Security", @"", this.Write3_Security(((global::Galrotro.Data.Security)(o.Security))));
            this.WriteElementStringRaw(@"SortOrder", @"", System.Xml.XmlConvert.ToString(((int)(o.SortOrder))));
            this.WriteElementStringRaw(@"UseAuthentication", @"", System.Xml.XmlConvert.ToString(((bool)(o.UseAuthentication))));
            this.WriteElementStringRaw(@"UseManualDNS", @"", System.Xml.XmlConvert.ToString(((bool)(o.UseManualDNS))));
            this.WriteElementStringRaw(@"UseManualIpAddress", @"", System.Xml.XmlConvert.ToString(((bool)(o.UseManualIpAddress))));
            this.WriteElementStringRaw(@"UseManualWINS", @"", System.Xml.XmlConvert.ToString(((bool)(o.UseManualWINS))));
            // UseWebSession holds an Allowed value, not a bool, so its text is one of four names,
            // such as OwnNetworkOnly.
            this.WriteElementString(@"UseWebSession", @"", this.Write4_Allowed(((global::Galrotro.Data.Allowed)(o.UseWebSession))));
            // PreferenceId is written last, after every setting.
            this.WriteElementStringRaw(@"PreferenceId", @"", System.Xml.XmlConvert.ToString(((int)(o.PreferenceId))));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Four named network scopes; any other value throws.
        /// </summary>
        private string Write4_Allowed(global::Galrotro.Data.Allowed v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.Allowed.NotSet:
                    s = @"NotSet";
                    break;
                case global::Galrotro.Data.Allowed.OwnNetworkOnly:
                    s = @"OwnNetworkOnly";
                    break;
                case global::Galrotro.Data.Allowed.OtherNetworksOnly:
                    s = @"OtherNetworksOnly";
                    break;
                case global::Galrotro.Data.Allowed.AllNetworks:
                    s = @"AllNetworks";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.Allowed");
            }
            return s;
        }
        
        /// <summary>
        /// Ten named members map by case. Any other value is passed to FromEnum with the name/value
        /// table below instead of throwing.
        /// </summary>
        private string Write3_Security(global::Galrotro.Data.Security v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.Security.None:
                    s = @"None";
                    break;
                case global::Galrotro.Data.Security.PAP:
                    s = @"PAP";
                    break;
                case global::Galrotro.Data.Security.SPAP:
                    s = @"SPAP";
                    break;
                case global::Galrotro.Data.Security.CHAP:
                    s = @"CHAP";
                    break;
                case global::Galrotro.Data.Security.MSCHAP:
                    s = @"MSCHAP";
                    break;
                case global::Galrotro.Data.Security.OldMSCHAP:
                    s = @"OldMSCHAP";
                    break;
                case global::Galrotro.Data.Security.MSCHAPv2:
                    s = @"MSCHAPv2";
                    break;
                case global::Galrotro.Data.Security.UseMyWindowsName:
                    s = @"UseMyWindowsName";
                    break;
                case global::Galrotro.Data.Security.Default:
                    s = @"Default";
                    break;
                case global::Galrotro.Data.Security.DefaultVista:
                    s = @"DefaultVista";
                    break;
                default:
                    // FromEnum walks this table in order and appends the name of each entry whose
                    // value is fully contained in the number, separated by spaces. It throws when
                    // bits of the number remain that no entry covers.
                    s = System.Xml.Serialization.XmlSerializationWriter.FromEnum(((long)(v)), new string[] {
                            @"None",
                            @"PAP",
                            @"SPAP",
                            @"CHAP",
                            @"MSCHAP",
                            @"OldMSCHAP",
                            @"MSCHAPv2",
                            @"UseMyWindowsName",
                            @"Default",
                            @"DefaultVista",
                            @"DefaultWin7"}, new long[] {
                            0,
                            1,
                            2,
                            4,
                            8,
                            16,
                            32,
                            64,
                            47,
                            37,
                            0}, @"Galrotro.Data.Security");
                    break;
            }
            return s;
        }
        
        /// <summary>
        /// Four named behaviours; any other value throws.
        /// </summary>
        private string Write2_ConnectionBehaviour(global::Galrotro.Data.ConnectionBehaviour v) {
            string s = null;
            switch (v) {
                case global::Galrotro.Data.ConnectionBehaviour.NotSet:
                    s = @"NotSet";
                    break;
                case global::Galrotro.Data.ConnectionBehaviour.Automatic:
                    s = @"Automatic";
                    break;
                case global::Galrotro.Data.ConnectionBehaviour.Confirmed:
                    s = @"Confirmed";
                    break;
                case global::Galrotro.Data.ConnectionBehaviour.Manual:
                    s = @"Manual";
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Data.ConnectionBehaviour");
            }
            return s;
        }
        
        /// <summary>
        /// The base class declares this member abstract, so it has to be overridden. It is left
        /// empty, so no callbacks are registered.
        /// </summary>
        protected override void InitCallbacks() {
        }
    }
}
