/*
 * Holds the XML-serialized list of QualaliaProgram entries and selects, prepares, starts and
 * minimizes them, and writes their Internet shortcut files. Prepare must run first: it initializes
 * Utilities with the resource managers, then resolves each program's Text and Tooltip and assigns
 * its Channel. SelectPrograms picks programs by Destination bits, ApplicationType and a caller
 * filter. StartPrograms and Start launch programs either directly or, for Start, through the
 * OnStart event. InstallShortcuts and DeInstallShortcuts act only on the Desktop, AllProgramsMenu
 * and Favorites bits: they write or delete <Name>.url files and record the names of written
 * programs in the user registry value Shortcuts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml.Serialization;
using Galrotro.Api;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Data
{
    #region QualaliaPrograms

    /// <summary>
    /// QualaliaPrograms class is a collection of QualaliaProgram objects that specifies all 
    /// the programs useable inside AirCard Control Center (Crystalball)
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Serializable]
    public sealed class QualaliaPrograms
    {
        #region Names of the programs

        /// <summary>
        /// These names are compared with case-sensitive equality against QualaliaProgram.Name in
        /// the name indexer, in SelectPrograms and in the Prepare switch, so a program whose Name
        /// differs only in case is not matched.
        /// </summary>
        public const string GlobalWiFi = "GlobalWiFi";
        public const string CheckBalance = "CheckBalance";
        public const string MyAccount = "MyAccount";
        public const string TopUp = "TopUp";
        public const string TopUpCard = "TopUpCard";
        public const string DataBundle = "DataBundle";
        public const string PrepayHelp = "PrepayHelp";
        public const string ChangeAccountTypeBtn = "ChangeAccountTypeBtn";
        public const string SMS = "SMS";
        public const string WLAN = "WLAN";
        public const string VPN = "VPN";
        public const string CallHelpDesk = "CallHelpDesk";
        public const string CallSimActivation = "CallSimActivation";
        public const string CallUpdates = "CallUpdates";
        public const string CallAboutMisalia = "CallAboutMisalia";
        public const string CallApplicationExit = "CallApplicationExit";
        public const string CallDiagnostics = "CallDiagnostics";
        public const string CallOptions = "CallOptions";
        public const string CallSupport = "CallSupport";
        public const string CallChangeAccountType = "CallChangeAccountType";
        public const string CallMyUsage = "CallMyUsage";
        public const string CallOwnNumber = "CallOwnNumber";
        public const string AccountGroup = "AccountGroup";

        #endregion

        #region Fields

        /// <summary>
        /// The field: target puts NonSerialized on the compiler-generated delegate field, so binary
        /// serialization skips subscribers. When anyone has subscribed, Start raises this event
        /// instead of launching the program.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler<CallbackEventArgs> OnStart;

        /// <summary>
        /// Backing list shared by every member. Its order matters because SortedProgramList
        /// reorders it in place, and the int indexer and all loops follow that order.
        /// </summary>
        private List<QualaliaProgram> qualaliaPrograms;

        #endregion

        /// <summary>
        /// constructor
        /// </summary>
        public QualaliaPrograms()
        {
            // Default version for newly built instances; XML deserialization overwrites it from
            // the Version attribute when that attribute is present.
            Version = 1;
            this.qualaliaPrograms = new List<QualaliaProgram>();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the version of the QualaliaPrograms object
        /// </summary>
        [XmlAttribute("Version")]
        public int Version { get; set; }

        /// <summary>
        /// list of programs
        /// </summary>
        [XmlElement("QualaliaProgram", typeof(QualaliaProgram))]
        public List<QualaliaProgram> ProgramList
        {
            get { return this.qualaliaPrograms; }
            // Replaces the shared list reference; every later member works on whatever list is
            // assigned here.
            set { this.qualaliaPrograms = value; }
        }

        #endregion

        /// <summary>
        /// Sorts the program list by its given index
        /// </summary>
        /// <returns>The sorted program list</returns>
        public List<QualaliaProgram> SortedProgramList()
        {
            // Sorts the stored list itself, not a copy, and returns that same instance, so the int
            // indexer and later loops see the new order. List.Sort is not stable, so programs with
            // equal Index may end up in any order.
            this.qualaliaPrograms.Sort(CompareIndex);
            return this.qualaliaPrograms;
        }

        #region Internal delegates

        /// <summary>
        /// Predicate that SelectPrograms applies last. It must not be null, because SelectPrograms
        /// invokes it without a check.
        /// </summary>
        public delegate Boolean Filter(QualaliaProgram p);

        #endregion

        /// <summary>
        /// Gets all or selected programs that should be created at one of the Destinations 
        /// </summary>
        /// <remarks>
        /// If the requesterd type equals null the programs are filted by the destination only.
        /// In Display_Detailed mode the Destination is somtimes unknown so that only the requestedType is
        /// filled to filter the requested ApplicationType.
        /// </remarks>
        /// <param name="filter">additional filter</param>
        /// <param name="destination">a ore more destinations</param>
        /// <param name="requestedTypes">the requested types. May be empty.</param>
        public List<QualaliaProgram> SelectPrograms(Filter filter, Destination destination, params ApplicationType[] requestedTypes)
        {
            // Destination.ToString on a combined flags value yields comma-separated names, e.g.
            // MyAccountMenu | ShortcutBar gives "MyAccountMenu, ShortcutBar". IsIn parses each
            // token back to a flag.
            string[] tokens = destination.ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // A program matches only if its type is among the requested types; passing no types
            // filters by destination only.
            IList<ApplicationType> types = new List<ApplicationType>(requestedTypes);
            List<QualaliaProgram> programs = new List<QualaliaProgram>();
            for (int i = 0; i < this.qualaliaPrograms.Count; i++)
            {
                QualaliaProgram p = this.qualaliaPrograms[i];
                // A GlobalWiFi entry whose CreateIn lacks ShortcutBar is rewritten in the stored
                // program to ShortcutView alone, dropping all its other bits, before the
                // destination test. The change persists after this call.
                if ((p.Name == GlobalWiFi) && ((p.CreateIn & Destination.ShortcutBar) == 0))
                {
                    p.CreateIn = Destination.ShortcutView;
                }

                // Because of short-circuit order, filter runs only for programs that already share
                // a destination bit and, when types were given, have one of those types.
                if (IsIn(tokens, p.CreateIn) &&
                    (types.Count == 0 || types.Contains(p.ProgramType)) &&
                    filter(p))
                {
                    programs.Add(p);
                }
            }
            return programs;
        }
        #region Index accessors

        /// <summary>
        /// Gets QualaliaProgram object by specifing the the index
        /// </summary>
        [XmlIgnore]
        public QualaliaProgram this[int index]
        {
            // Positional access into the current list order; an out-of-range index throws
            // ArgumentOutOfRangeException.
            get { return this.qualaliaPrograms[index]; }
        }

        /// <summary>
        /// Gets QualaliaProgram object by specifing the the name
        /// </summary>
        [XmlIgnore]
        public QualaliaProgram this[string name]
        {
            // Linear search that returns the first program with an exactly equal Name, or null
            // when none matches, so duplicate names hide all but the first.
            get
            {
                QualaliaProgram selectedProgram = null;
                foreach (QualaliaProgram p in this.qualaliaPrograms)
                {
                    if (p.Name == name)
                    {
                        selectedProgram = p;
                        break;
                    }
                }
                return selectedProgram;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a new QualaliaProgram to our collection
        /// </summary>
        public void Add(QualaliaProgram qualaliaProgram)
        {
            // There is no duplicate or null check; a repeated name is stored, but only the first
            // entry is reachable through the name indexer.
            this.qualaliaPrograms.Add(qualaliaProgram);
        }

        /// <summary>
        /// Removes a given QualaliaProgram from our collection
        /// </summary>
        public void Remove(QualaliaProgram qualaliaProgram)
        {
            // Removes the first element equal to the argument; nothing happens when it is absent.
            this.qualaliaPrograms.Remove(qualaliaProgram);
        }

        /// <summary>
        /// Starts all QualaliaPrograms by QualaliaModus
        /// </summary>
        public void StartPrograms(StartModus startMode, MobileConnectProfile mcp)
        {
            Utilities.Logger.Log(System.Diagnostics.TraceLevel.Verbose, "StartQualaliaPrograms=" + startMode + "; Caller=" + global::Galrotro.Common.StackHandler.GetCaller());
            try
            {
                // Programs are started in list order, each with the same profile. An exception
                // from any Start leaves the loop and is only logged, so later programs with this
                // mode are not started.
                foreach (QualaliaProgram qualaliaProgram in this.qualaliaPrograms)
                {
                    if (qualaliaProgram.Mode == startMode)
                        qualaliaProgram.Start(mcp);
                }
            }
            catch (Exception exception)
            {
                Utilities.Logger.Log(System.Diagnostics.TraceLevel.Error, exception, "StartQualaliaPrograms");
            }
        }

        /// <summary>
        /// starts a specific program by its name
        /// </summary>
        /// <param name="name">program name</param>
        /// <param name="mcp">profile</param>
        public void Start(string name, MobileConnectProfile mcp)
        {
            QualaliaProgram vp = this[name];
            if (vp != null)
            {
                // Copying the delegate to a local before the null test means a subscriber removing
                // itself between the test and the call cannot cause a null invocation.
                EventHandler<CallbackEventArgs> startDelegate = this.OnStart;
                if (startDelegate != null)
                {
                    CallbackEventArgs args = new CallbackEventArgs("QualaliaProgram", name);
                    // When there are subscribers, only the event fires, carrying the literal
                    // "QualaliaProgram" and the name. The profile is not passed on, and vp.Start
                    // is not called on this path.
                    startDelegate(this, args);
                }
                else
                {
                    vp.Start(mcp);
                }
            }
            else
                Utilities.Logger.Log(System.Diagnostics.TraceLevel.Error, "Start: QualaliaProgram {0} not found!", name);
        }

        /// <summary>
        /// Minimizes all VMP program
        /// </summary>
        public void MinimizePrograms()
        {
            // Only programs whose Minimize flag is set are minimized; as in StartPrograms, the
            // first exception ends the loop and is logged.
            try
            {
                foreach (QualaliaProgram qualaliaProgram in this.qualaliaPrograms)
                {
                    if (qualaliaProgram.Minimize)
                        qualaliaProgram.MinimizeProgram();
                }
            }
            catch (Exception exception)
            {
                Utilities.Logger.Log(System.Diagnostics.TraceLevel.Error, exception, "MinimizeQualaliaPrograms");
            }
        }

        /// <summary>
        /// Returns all properties and their values
        /// </summary>
        /// <returns>All properties of this object in a formatted string</returns>
        public override string ToString()
        {
            // Program dumps are appended with no separator between them; 2000 is only the initial
            // buffer capacity.
            StringBuilder dump = new StringBuilder(2000);
            try
            {
                foreach (QualaliaProgram vp in this.qualaliaPrograms)
                {
                    dump.Append(vp.ToString());
                }

                return dump.ToString();
            }
            catch (Exception ex)
            {
                return "Error: " + ex;
            }
        }

        /// <summary>
        /// Prepares some parameters that needs to be modified for QUALALIA
        /// </summary>
        /// <param name="localizedResource">the localized text resources table</param>
        /// <param name="imageResource">the image resources table</param>
        public void Prepare(System.Resources.ResourceManager localizedResource, System.Resources.ResourceManager imageResource,
                            OPCO opco, string messageBoxCaption)
        {
            // All four arguments are required; an empty caption is rejected with
            // ArgumentNullException just like a null one.
            if (localizedResource == null)
                throw new ArgumentNullException("localizedResource");
            if (imageResource == null)
                throw new ArgumentNullException("imageResource");
            if (opco == null)
                throw new ArgumentNullException("opco");
            if (string.IsNullOrEmpty(messageBoxCaption))
                throw new ArgumentNullException("messageBoxCaption");

            // Utilities.Init must run before the loop, because ReadResource below reads through
            // the managers passed in here.
            Utilities.Init(localizedResource, imageResource, messageBoxCaption);
            foreach (QualaliaProgram vp in this.qualaliaPrograms)
            {
                // 1. Decode embedded resources herausfinden und dynamische Werte ersetzen
                vp.Text = Utilities.ReadResource(vp.Text);
                vp.Tooltip = Utilities.ReadResource(vp.Tooltip);

                // 2. in der Registry nachgucken ob eine locale uebersetzung vorhanden ist.
                // falls ja, wird derfahlt so ueberschrieben
                if (vp.Locs != null && vp.Locs.LocList.Count > 0)
                {
                    // Localized entries for "Text" and "Tooltip" override the resource values; the
                    // current value is passed as the fallback.
                    vp.Text = vp.Locs.ReadLocalizedText("Text", vp.Text);
                    vp.Tooltip = vp.Locs.ReadLocalizedText("Tooltip", vp.Tooltip);
                }

                // Every program is first reset to Undefined, so non-OpCo programs, and OpCo
                // programs skipped below, end with Undefined.
                vp.Channel = ChannelType.Undefined; // OpCo freischalten
                if (vp.ProgramType == ApplicationType.OpCo)
                {
                    switch (vp.Name)
                    {
                        case CheckBalance:
                            // The continue inside the switch moves on to the next program, so this
                            // one stays Undefined when the operator has no Balance data; TopUp is
                            // handled the same way for Voucher.
                            if (opco.Balance == null)
                                continue;
                            vp.Channel = opco.Balance.Type;
                            break;
                        case TopUp:
                            if (opco.Voucher == null)
                                continue;
                            vp.Channel = opco.Voucher.Type;
                            break;
                        case DataBundle:
                            // DataBundle and every other OpCo program take their channel from the
                            // plugin path, whereas CheckBalance and TopUp take it from the
                            // operator data.
                            vp.Channel = LookForChannel(vp);
                            break;
                        default:
                            vp.Channel = LookForChannel(vp);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Writes a .url file for each program into every folder its CreateIn bits select. It then
        /// stores the names of programs with at least one such bit as a semicolon-terminated list,
        /// e.g. "MyAccount;TopUp;", in the user registry value Shortcuts; the value is written even
        /// when empty. A failure in the loop or the registry write is traced and swallowed.
        /// </summary>
        public void InstallShortcuts(Tracer tracer)
        {
            try
            {
                string theShortcuts = string.Empty;
                Boolean hasCreated = false;
                foreach (QualaliaProgram p in this.qualaliaPrograms)
                {
                    hasCreated = false;
                    if ((p.CreateIn & Destination.Desktop) != 0)
                    {
                        CreateShortcut(tracer, p, Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
                        // Set once CreateShortcut returns; that method swallows its own errors, so
                        // the name is recorded even when the file could not be written.
                        hasCreated = true;
                    }
                    if ((p.CreateIn & Destination.AllProgramsMenu) != 0)
                    {
                        CreateShortcut(tracer, p, Environment.GetFolderPath(Environment.SpecialFolder.Programs));
                        hasCreated = true;
                    }
                    if ((p.CreateIn & Destination.Favorites) != 0)
                    {
                        CreateShortcut(tracer, p, Environment.GetFolderPath(Environment.SpecialFolder.Favorites));
                        hasCreated = true;
                    }
                    if (hasCreated)
                        theShortcuts = theShortcuts + p.Name + ";";
                }
                tracer.WriteTraceLine("HKEY_CURRENT_USER\\Software\\Galrotro\\MISALIA\\Shortcuts=" + theShortcuts);
                RegistryData.WriteVfUser("Shortcuts", theShortcuts);
            }
            catch (Exception exception)
            {
                tracer.WriteErrorLine(exception);
            }
        }

        /// <summary>
        /// Clears the Shortcuts registry value first, then deletes each program's .url files from
        /// the folders selected by its current CreateIn bits, not from the recorded list. It owns
        /// its Tracer, which is disposed in the finally block.
        /// </summary>
        public void DeInstallShortcuts()
        {
            Tracer tracer = new Tracer();
            try
            {
                try
                {
                    RegistryData.WriteVfUser("Shortcuts", string.Empty);
                    foreach (QualaliaProgram p in this.qualaliaPrograms)
                    {
                        if ((p.CreateIn & Destination.Desktop) != 0)
                        {
                            DeleteShortcut(tracer, p, Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
                        }
                        if ((p.CreateIn & Destination.AllProgramsMenu) != 0)
                        {
                            DeleteShortcut(tracer, p, Environment.GetFolderPath(Environment.SpecialFolder.Programs));
                        }
                        if ((p.CreateIn & Destination.Favorites) != 0)
                        {
                            DeleteShortcut(tracer, p, Environment.GetFolderPath(Environment.SpecialFolder.Favorites));
                        }
                    }
                }
                catch (Exception exception)
                {
                    tracer.WriteErrorLine(exception);
                }
            }
            finally
            {
                tracer.Dispose();
            }
        }
        #endregion

        /// <summary>
        /// Writes an INI-style Internet shortcut named after the program; the StreamWriter replaces
        /// any existing file with the same name.
        /// </summary>
        private static void CreateShortcut(Tracer tracer, QualaliaProgram p, string path)
        {
            try
            {
                string shortcut = string.Format("{0}.url", p.Name);
                tracer.WriteTraceLine(shortcut + " -> " + path);
                string iconPath = p.Image;
                // iconPath is both the input and the ref output, so whatever the call writes back
                // becomes the IconFile value.
                EnvironmentData.GetInstance().FileSystem.SpecialFolder(iconPath, ref iconPath);
                string pathAndFilename = System.IO.Path.Combine(path, shortcut);
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(pathAndFilename))
                {
                    sw.WriteLine("[InternetShortcut]");
                    // The program Path becomes the URL, and the Tooltip becomes the description,
                    // in whatever form Prepare last left it.
                    sw.WriteLine("URL=" + p.Path);
                    sw.WriteLine("Description=" + p.Tooltip);
                    sw.WriteLine("IconIndex=0");
                    sw.WriteLine("IconFile=" + iconPath);
                    sw.Flush();
                }
            }
            catch (Exception exception)
            {
                tracer.WriteErrorLine(exception.ToString());
            }
        }

        private static void DeleteShortcut(Tracer tracer, QualaliaProgram p, string path)
        {
            try
            {
                string shortcut = string.Format("{0}.url", p.Name);
                string pathAndFilename = System.IO.Path.Combine(path, shortcut);
                tracer.WriteTraceLine("Remove " + shortcut + " from " + path);
                // A missing file is not an error. The inner catch traces a failed delete
                // separately from the path errors caught by the outer one.
                if (System.IO.File.Exists(pathAndFilename))
                {
                    try
                    {
                        System.IO.File.Delete(pathAndFilename);
                    }
                    catch (Exception exception)
                    {
                        tracer.WriteErrorLine(exception.ToString());
                    }
                }
            }
            catch (Exception exception)
            {
                tracer.WriteErrorLine(exception.ToString());
            }
        }

        /// <summary>
        /// Returns true when any token's flag shares a bit with lookIn. Example: tokens "Desktop"
        /// and "Favorites" with lookIn = Favorites | Systray match on Favorites. An empty token
        /// array returns false.
        /// </summary>
        private static Boolean IsIn(string[] lookForTokens, Destination lookIn)
        {
            Type t = typeof(Destination);
            foreach (string d in lookForTokens)
            {
                Destination lookFor = (Destination)System.Enum.Parse(t, d);
                if ((lookIn & lookFor) != 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Derives the channel from the plugin path text, case-insensitively. "ussd" is tested
        /// first, so a path containing both words yields Ussd; a missing plugin or path yields
        /// Undefined.
        /// </summary>
        private static ChannelType LookForChannel(QualaliaProgram p)
        {
            if ((p.Plugin != null) && (!string.IsNullOrEmpty(p.Plugin.Path)))
            {
                if (p.Plugin.Path.IndexOf("ussd", StringComparison.OrdinalIgnoreCase) != -1)
                    return ChannelType.Ussd;
                if (p.Plugin.Path.IndexOf("sms", StringComparison.OrdinalIgnoreCase) != -1)
                    return ChannelType.Sms;
            }
            return ChannelType.Undefined;
        }

        /// <summary>
        /// Comparison used by SortedProgramList: null entries sort before any program, two nulls
        /// compare equal, and otherwise programs are ordered by ascending Index.
        /// </summary>
        private static int CompareIndex(QualaliaProgram x, QualaliaProgram y)
        {
            if (x == null)
            {
                if (y == null)
                    return 0;
                else
                    return -1;
            }
            else
            {
                if (y == null)
                    return 1;
            }
            return x.Index.CompareTo(y.Index);
        }
    }
    #endregion

}
