using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using TraceLevel = System.Diagnostics.TraceLevel;

namespace Galrotro.Platform
{
    #region QualaliaPrograms

    /// <summary>
    /// The QUALALIA programs class.
    /// </summary>
    [System.Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class QualaliaPrograms
    {
        [field: System.NonSerialized]
        public event System.Action<string> OnStart;

        public const string CheckBalance = "CheckBalance";        
        public const string MyAccount = "MyAccount";
        public const string TopUp = "TopUp";
        public const string TopUpCard = "TopUpCard";
        public const string DataBundle = "DataBundle";
        public const string PrepayHelp = "PrepayHelp";
        public const string ChangeAccountTypeBtn = "ChangeAccountTypeBtn";
        public const string SMS = "SMS";
        public const string VPN = "VPN";
        #region Known Button program names

        /// <summary>
        /// The call help desk.
        /// </summary>
        public const string CallHelpDesk = "CallHelpDesk";

        /// <summary>
        /// The call sim activation.
        /// </summary>
        public const string CallSimActivation = "CallSimActivation";

        /// <summary>
        /// The call updates.
        /// </summary>
        public const string CallUpdates = "CallUpdates";

        /// <summary>
        /// The call about MISALIA.
        /// </summary>
        public const string CallAboutMisalia = "CallAboutMisalia";

        /// <summary>
        /// The call application exit.
        /// </summary>
        public const string CallApplicationExit = "CallApplicationExit";

        /// <summary>
        /// The call diagnostics.
        /// </summary>
        public const string CallDiagnostics = "CallDiagnostics";

        /// <summary>
        /// The call options.
        /// </summary>
        public const string CallOptions = "CallOptions";

        /// <summary>
        /// The call support.
        /// </summary>
        public const string CallSupport = "CallSupport";

        /// <summary>
        /// The call change account type.
        /// </summary>
        public const string CallChangeAccountType = "CallChangeAccountType";

        /// <summary>
        /// The call MyUsage.
        /// </summary>
        public const string CallMyUsage = "CallMyUsage";

        /// <summary>
        /// The call own number.
        /// </summary>
        public const string CallOwnNumber = "CallOwnNumber";

        /// <summary>
        /// The get own number.
        /// </summary>
        public const string GetOwnNumber = "GetOwnNumber";

        /// <summary>
        /// The account group.
        /// </summary>
        public const string AccountGroup = "AccountGroup";

        #endregion Known Button program names

        #region Private Instance Attributes

        /// <summary>
        /// The qualalia programs.
        /// </summary>
        private List<QualaliaProgram> qualaliaPrograms;

        #endregion Private Instance Attributes

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="QualaliaPrograms"/> class.
        /// </summary>
        public QualaliaPrograms()
        {
            this.Version = 1;
            this.qualaliaPrograms = new List<QualaliaProgram>();
        }

        #endregion Constructor

        #region Public Instance Properties

        #region ToXmlAttribs

        /// <summary>
        /// Gets or sets Version.
        /// </summary>
        [XmlAttribute("Version")]
        public int Version { get; set; }

        #endregion ToXmlAttribs

        #region ToXmlElements

        /// <summary>
        /// Gets or sets ProgramList.
        /// </summary>
        [XmlElement("QualaliaProgram", typeof(QualaliaProgram))]
        public List<QualaliaProgram> ProgramList { get { return this.qualaliaPrograms; } set { this.qualaliaPrograms = value; } }

        #endregion ToXmlElements

        #endregion Public Instance Properties

        #region Public Instance Methods

        public List<QualaliaProgram> SortedProgramList()
        {
            // Sorts the shared list in place and returns that same list, not a copy, so callers
            // see and can change the stored order. List.Sort is unstable, so entries with equal
            // Index may switch places between calls.
            qualaliaPrograms.Sort(CompareIndex);
            return qualaliaPrograms;
        }

        /// <summary>
        /// Get programs by filter.
        /// </summary>
        /// <param name="filter">
        /// The filter.
        /// </param>
        /// <param name="destination">
        /// The destination.
        /// </param>
        /// <param name="requestedTypes">
        /// The requested types.
        /// </param>
        /// <returns>
        /// </returns>
        public List<QualaliaProgram> SelectPrograms(Filter filter, L0Destination destination, params L0ApplicationType[] requestedTypes)
        {
            // A flags value such as DESKTOP | PROGRAM prints as "DESKTOP, PROGRAM", and splitting
            // on commas gives separate flag names; the leading spaces left by the split are
            // accepted by Enum.Parse.
            string[] dest = destination.ToString().Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            IList<L0ApplicationType> types = new List<L0ApplicationType>(requestedTypes);

            var newList = new List<QualaliaProgram>();
            for (int i = 0; i < this.qualaliaPrograms.Count; i++)
            {
                QualaliaProgram p = this.qualaliaPrograms[i];
                // A program is kept only if it shares at least one destination flag, its type is
                // among the requested types, and the filter accepts it; passing no types filters
                // by destination only.
                if (QualaliaPrograms.IsIn(dest, p.CreateIn) && (types.Count == 0 || types.Contains(p.ProgramType)) && filter(p))
                {
                    newList.Add(p);
                }
            }

            return newList;
        }

        /// <summary>
        /// Gets element by index.
        /// </summary>
        /// <param name="index">
        /// The index.
        /// </param>
        /// <returns>
        /// </returns>
        [XmlIgnore]
        public QualaliaProgram this[int index]
        {
            get
            {
                return this.qualaliaPrograms[index];
            }
        }

        /// <summary>
        /// Gets element by name.
        /// </summary>
        /// <param name="name">
        /// The name. Must not be <see langword="null" />.
        /// </param>
        /// <returns>
        /// </returns>
        [XmlIgnore]
        public QualaliaProgram this[string name]
        {
            get
            {
                foreach (QualaliaProgram qualaliaProgram in this.qualaliaPrograms)
                {
                    if (qualaliaProgram.Name == name)
                    {
                        return qualaliaProgram;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Add new <see cref="QualaliaProgram"/>.
        /// </summary>
        /// <param name="qualaliaProgram">
        /// The QUALALIA program.
        /// </param>
        public void Add(QualaliaProgram qualaliaProgram)
        {
            this.qualaliaPrograms.Add(qualaliaProgram);
        }

        /// <summary>
        /// Remove a <see cref="QualaliaProgram"/>.
        /// </summary>
        /// <param name="qualaliaProgram">
        /// The QUALALIA program.
        /// </param>
        public void Remove(QualaliaProgram qualaliaProgram)
        {
            qualaliaPrograms.Remove(qualaliaProgram);
        }

        /// <summary>
        /// Start all QUALALIA programs (only QUALALIA mode). NOT on service!
        /// </summary>
        /// <param name="startMode">
        /// The start mode.
        /// </param>
        /// <param name="mcp">
        /// The QUALALIA profile.
        /// </param>
        public void StartPrograms(L0StartModus startMode, MobileConnectProfile mcp)
        {
            Utilities.Logger.Log(TraceLevel.Verbose, "StartQualaliaPrograms=" + startMode + "; Caller=" + Galrotro.Common.StackHandler.GetCaller());

            try
            {
                // A failure in one program's Start ends the loop, so programs after it in the list
                // are not started; the error is only logged.
                foreach (QualaliaProgram qualaliaProgram in this.qualaliaPrograms)
                {
                    if (qualaliaProgram.Mode == startMode)
                    {
                        qualaliaProgram.Start(mcp);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Utilities.Logger.Log(TraceLevel.Error, ex, "StartQualaliaPrograms");
            }
        }

        /// <summary>
        /// Start a specific program by name.
        /// </summary>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="mcp">
        /// The QUALALIA profile.
        /// </param>
        public void Start(string name, MobileConnectProfile mcp)
        {
            QualaliaProgram p = this[name];
            if (p != null)
            {
                // When a handler is subscribed, it receives the name and the program is not
                // started here; Start(mcp) runs only when nobody is subscribed.
                System.Action<string> handler = this.OnStart;
                if (handler != null)
                {
                    handler(name);
                }
                else
                {
                    p.Start(mcp);
                }
            }
            else
            {
                Utilities.Logger.Log(TraceLevel.Error, "Start: QualaliaProgram {0} not found!", name);
            }
        }

        /// <summary>
        /// The minimize programs.
        /// </summary>
        public void MinimizePrograms()
        {
            try
            {
                // As in StartPrograms, one failing MinimizeProgram stops the remaining programs.
                foreach (QualaliaProgram qualaliaProgram in this.qualaliaPrograms)
                {
                    if (qualaliaProgram.Minimize)
                    {
                        qualaliaProgram.MinimizeProgram();
                    }
                }
            }
            catch (System.Exception ex)
            {
                Utilities.Logger.Log(TraceLevel.Error, ex, "MinimizeQualaliaPrograms");
            }
        }

        /// <summary>
        /// To string.
        /// </summary>
        /// <returns>
        /// </returns>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(2000);

            string s;
            try
            {
                foreach (QualaliaProgram qualaliaProgram in this.qualaliaPrograms)
                {
                    sb.Append(qualaliaProgram.ToString());
                }

                s = sb.ToString();
            }
            catch (System.Exception ex)
            {
                s = "Error: " + ex.ToString();
            }

            return s;
        }

        /// <summary>
        /// Prepare localization.
        /// </summary>
        /// <param name="localizedResource">
        /// The localized Resource.
        /// </param>
        /// <param name="imageResource">
        /// The image Resource.
        /// </param>
        /// <param name="opco">
        /// Operator Codepath
        /// </param>
        /// <param name="messageBoxCaption">
        /// The message Box Caption.
        /// </param>
        public void Prepare(System.Resources.ResourceManager localizedResource, System.Resources.ResourceManager imageResource, OPCO opco, string messageBoxCaption)
        {
            if (localizedResource == null)
            {
                throw new System.ArgumentNullException("localizedResource");
            }

            if (imageResource == null)
            {
                throw new System.ArgumentNullException("imageResource");
            }

            if (opco == null)
            {
                throw new System.ArgumentNullException("opco");
            }

            // An empty caption is rejected as well, and with ArgumentNullException rather than
            // ArgumentException.
            if (string.IsNullOrEmpty(messageBoxCaption))
            {
                throw new System.ArgumentNullException("messageBoxCaption");
            }

            Utilities.Init(localizedResource, imageResource, messageBoxCaption);

            foreach (QualaliaProgram qualaliaProgram in this.qualaliaPrograms)
            {
                // Text and Tooltip are used first as resource keys and then overwritten with the
                // looked-up text, so a second Prepare call looks up the already translated
                // strings.
                qualaliaProgram.Text = Utilities.ReadResource(qualaliaProgram.Text);
                qualaliaProgram.Tooltip = Utilities.ReadResource(qualaliaProgram.Tooltip);

                // Per-program localizations take precedence over the resource text, and the
                // resource value is passed as the fallback.
                if (qualaliaProgram.Locs != null && qualaliaProgram.Locs.LocList.Count > 0)
                {
                    qualaliaProgram.Text = qualaliaProgram.Locs.ReadLocalizedText("Text", qualaliaProgram.Text);
                    qualaliaProgram.Tooltip = qualaliaProgram.Locs.ReadLocalizedText("Tooltip", qualaliaProgram.Tooltip);
                }

                // The channel is reset for every program first, so anything that is not
                // DataExchange, and any CheckBalance or TopUp whose operator data is missing,
                // keeps NONE.
                qualaliaProgram.Channel = ChannelType.NONE;
                if (qualaliaProgram.ProgramType == L0ApplicationType.DataExchange)
                {
                    switch (qualaliaProgram.Name)
                    {
                        case CheckBalance:
                            if (opco.Balance == null)
                            {
                                // continue moves on to the next program and skips the channel
                                // assignment for this one, because the operator defines no balance
                                // channel.
                                continue;
                            }

                            qualaliaProgram.Channel = opco.Balance.Type;
                            break;
                        case TopUp:
                            if (opco.Voucher == null)
                            {
                                continue;
                            }

                            qualaliaProgram.Channel = opco.Voucher.Type;
                            break;
                        case DataBundle:
                            qualaliaProgram.Channel = LookForChannel(qualaliaProgram);
                            break;
                        default:
                            qualaliaProgram.Channel = LookForChannel(qualaliaProgram);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The install shortcuts.
        /// </summary>
        /// <param name="tracer">Tracer</param>
        public void InstallShortcuts(Tracer tracer)
        {
            try
            {
                string reg = string.Empty;
                bool create;
                foreach (QualaliaProgram p in this.qualaliaPrograms)
                {
                    create = false;
                    // The destinations are separate flags, so one program can get up to three
                    // shortcut files, one for each flag set.
                    if ((p.CreateIn & L0Destination.DESKTOP) == L0Destination.DESKTOP)
                    {
                        CreateShortcut(tracer, p, System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory));
                        create = true;
                    }

                    if ((p.CreateIn & L0Destination.PROGRAM) == L0Destination.PROGRAM)
                    {
                        CreateShortcut(tracer, p, System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs));
                        create = true;
                    }

                    if ((p.CreateIn & L0Destination.FAVORITES) == L0Destination.FAVORITES)
                    {
                        CreateShortcut(tracer, p, System.Environment.GetFolderPath(System.Environment.SpecialFolder.Favorites));
                        create = true;
                    }

                    if (create)
                    {
                        // Builds a list of names each followed by ";", e.g. "TopUp;SMS;", listing
                        // programs that got at least one shortcut attempt even if writing the file
                        // failed.
                        reg = reg + p.Name + ";";
                    }
                }

                tracer.WriteTraceLine("HKEY_CURRENT_USER\\Software\\Galrotro\\MISALIA\\Shortcuts=" + reg);
                // The registry value is written only after every program is processed; an
                // exception thrown outside CreateShortcut skips it.
                RegistryData.WriteVfUser("Shortcuts", reg);
            }
            catch (System.Exception ex)
            {
                tracer.WriteErrorLine(ex);
            }
        }

        /// <summary>
        /// The de install shortcuts.
        /// </summary>
        public void DeInstallShortcuts()
        {
            Tracer trace = new Tracer();
            try
            {
                // The registry list is cleared before any file is deleted, so it is empty even if
                // some deletions fail.
                RegistryData.WriteVfUser("Shortcuts", string.Empty);
                foreach (QualaliaProgram p in this.qualaliaPrograms)
                {
                    if ((p.CreateIn & L0Destination.DESKTOP) == L0Destination.DESKTOP)
                    {
                        DeleteShortcut(trace, p, System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory));
                    }

                    if ((p.CreateIn & L0Destination.PROGRAM) == L0Destination.PROGRAM)
                    {
                        DeleteShortcut(trace, p, System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs));
                    }

                    if ((p.CreateIn & L0Destination.FAVORITES) == L0Destination.FAVORITES)
                    {
                        DeleteShortcut(trace, p, System.Environment.GetFolderPath(System.Environment.SpecialFolder.Favorites));
                    }
                }
            }
            catch (System.Exception ex)
            {
                trace.WriteErrorLine(ex);
            }
            finally
            {
                trace.Dispose();
            }
        }

        #endregion Public Instance Methods

        #region Private Static Methods

        /// <summary>
        /// The create shortcut.
        /// </summary>
        /// <param name="tracer">
        /// The tracer.
        /// </param>
        /// <param name="p">
        /// The program.
        /// </param>
        /// <param name="path">
        /// The path.
        /// </param>
        private static void CreateShortcut(Tracer tracer, QualaliaProgram p, string path)
        {
            try
            {
                // The file name comes straight from the program name, so names with characters not
                // allowed in paths make CreateShortcut fail and only log the error.
                string shortcutName = string.Format("{0}.url", p.Name);

                tracer.WriteTraceLine(shortcutName+" -> "+path);

                // Create shortcuts in folders
                string iconFile = p.Image;
                // Replaces iconFile in place with a resolved special-folder path; if nothing is
                // resolved, the image value is written unchanged.
                EnvironmentData.GetInstance().FileSystem.SpecialFolder(iconFile, ref iconFile);

                string filename = System.IO.Path.Combine(path, shortcutName);
                // StreamWriter overwrites an existing shortcut file of the same name.
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(filename))
                {
                    writer.WriteLine("[InternetShortcut]");
                    writer.WriteLine(string.Format("URL={0}", p.Path));
                    writer.WriteLine(string.Format("Description={0}", p.Tooltip));
                    writer.WriteLine("IconIndex=0");
                    writer.WriteLine(string.Format("IconFile={0}", iconFile));
                    writer.Flush();
                }
            }
            catch (System.Exception ex)
            {
                tracer.WriteErrorLine(ex.ToString());
            }
        }

        /// <summary>
        /// The delete shortcut.
        /// </summary>
        /// <param name="tracer">
        /// The tracer.
        /// </param>
        /// <param name="p">
        /// The program.
        /// </param>
        /// <param name="path">
        /// The path.
        /// </param>
        private static void DeleteShortcut(Tracer tracer, QualaliaProgram p, string path)
        {
            try
            {
                string shortcutName = string.Format("{0}.url", p.Name);
                string fileName = System.IO.Path.Combine(path, shortcutName);
                tracer.WriteTraceLine("Remove " + shortcutName + " from " + path);

                if (System.IO.File.Exists(fileName))
                {
                    try
                    {
                        System.IO.File.Delete(fileName);
                    }
                    catch (System.Exception ex)
                    {
                        tracer.WriteErrorLine(ex.ToString());
                    }
                }
            }
            catch (System.Exception ex)
            {
                tracer.WriteErrorLine(ex.ToString());
            }
        }

        /// <summary>
        /// The is in.
        /// </summary>
        /// <param name="lookForTokens">
        /// The look for tokens.
        /// </param>
        /// <param name="lookIn">
        /// The look in.
        /// </param>
        /// <returns>
        /// </returns>
        private static bool IsIn(string[] lookForTokens, L0Destination lookIn)
        {
            System.Type type = typeof(L0Destination);

            foreach (string token in lookForTokens)
            {
                // Each token must be a valid L0Destination name or Enum.Parse throws. A token that
                // parses to NONE never matches, because ANDing with zero is always zero.
                L0Destination l0 = (L0Destination)System.Enum.Parse(type, token);
                if ((lookIn & l0) != L0Destination.NONE)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Look for network channel usage (e.g. "SmsMobileBroadband.dll").
        /// </summary>
        /// <param name="p">
        /// The QUALALIA program.
        /// </param>
        /// <returns>
        /// </returns>
        private static ChannelType LookForChannel(QualaliaProgram p)
        {
            if (p.Plugin != null
                && !string.IsNullOrEmpty(p.Plugin.Path))
            {
                // The plugin path is checked for "ussd" before "sms" and without regard to case,
                // so a path containing both is classed as USSD.
                if (p.Plugin.Path.IndexOf("ussd", System.StringComparison.OrdinalIgnoreCase) != -1)
                {
                    return ChannelType.USSD;
                }

                if (p.Plugin.Path.IndexOf("sms", System.StringComparison.OrdinalIgnoreCase) != -1)
                {
                    return ChannelType.SMS;
                }
            }

            return ChannelType.NONE;
        }

        /// <summary>
        /// Used to sort the list: Index
        /// </summary>
        /// <param name="x">
        /// The x.
        /// </param>
        /// <param name="y">
        /// The y.
        /// </param>
        /// <returns>
        /// </returns>
        private static int CompareIndex(QualaliaProgram x, QualaliaProgram y)
        {
            // A null entry sorts before any non-null one, and two nulls compare as equal.
            if (x == null)
            {
                if (y == null) 
                {
                    return 0;
                }

                return -1;
            }
            
            if (y == null)
            {
                return 1;
            }
            
            return x.Index.CompareTo(y.Index);
        }

        #endregion Private Static Methods

        public delegate bool Filter(QualaliaProgram p);
    }
    #endregion QualaliaPrograms

    #region QualaliaStatus

    /// <summary>
    /// The qualalia status.
    /// </summary>
    public class QualaliaStatus
    {
        #region Private Instance Fields

        /// <summary>
        /// DON'T CHANGE! Will be send from AutoStart. Should be the same as: "/silent"
        /// </summary>
        private const string SILENT = "/silent";

        /// <summary>
        /// The vmcsilent.
        /// </summary>
        public const string VMCSILENT = "/silentQUALALIA";

        #region singletonLock

        /// <summary>
        /// The singleton lock.
        /// </summary>
        private static readonly object singletonLock = new object();

        #endregion singletonLock

        /// <summary>
        /// The singleton instance.
        /// </summary>
        private static QualaliaStatus qualaliaStatus = null;

        /// <summary>
        /// The qualalia mutex.
        /// </summary>
        private System.Threading.Mutex qualaliaMutex;

        /// <summary>
        /// The qualalia mutex acquired.
        /// </summary>
        private static bool qualaliaMutexAcquired;

        #endregion Private Instance Fields

        #region Public Instance Properties

        /// <summary>
        /// Gets or sets StartModus.
        /// </summary>
        public L0QualaliaStartMode StartMode { get; set; }

        /// <summary>
        /// Gets a value indicating whether is silent.
        /// </summary>
        public bool IsHidden
        {
            get
            {
                if (this.StartMode == L0QualaliaStartMode.AutoStart || this.StartMode == L0QualaliaStartMode.Silent)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsManualStart. Means: Start after a reboot!
        /// </summary>
        public bool WasManualStart { get; set; }

        /// <summary>
        /// Gets or sets exit mode.
        /// </summary>
        public Galrotro.Data.QualaliaExitMode ExitMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether show GUI.
        /// </summary>
        public bool ShowGUI { get; set; }
        public bool ExitGUI { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether eula accepted.
        /// </summary>
        public bool Eula { get; set; }

        /// <summary>
        /// Gets or sets ProgramStarted.
        /// </summary>
        public System.DateTime ProgramStarted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether change opco aborted.
        /// </summary>
        public bool ChangeOpcoAborted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether CheckOpcoEulaWait.
        /// </summary>
        public bool CheckOpcoEulaWait { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether ServiceFound.
        /// </summary>
        public bool ServiceFound { get; set; }

        /// <summary>
        /// Gets or sets SystemMessage.
        /// </summary>
        public int SystemMessage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Explicitly.
        /// </summary>
        public bool Explicitly { get; set; }

        #endregion Public Instance Properties

        /// <summary>
        /// Gets or sets a value indicating whether FastUserSwitch.
        /// </summary>
        public bool FastUserSwitch { get; private set; }

        #region Public Instance Methods

        /// <summary>
        /// To string.
        /// </summary>
        /// <returns>
        /// </returns>
        public override string ToString()
        {
            return "QualaliaStatus Service=" + Galrotro.Common.FormatHandler.TF(this.ServiceFound) + " Start=" + this.StartMode + "(Expl=" + Galrotro.Common.FormatHandler.TF(this.Explicitly) + ") Exit=" + this.ExitMode + " GUI|Exit|Eula=" + Galrotro.Common.FormatHandler.TF(this.ShowGUI) + "|" + Galrotro.Common.FormatHandler.TF(this.ExitGUI) + "|" + Galrotro.Common.FormatHandler.TF(this.Eula);
        }

        #endregion Public Instance Methods

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="QualaliaStatus" /> class.
        /// </summary>
        private QualaliaStatus()
        {
            this.ExitMode = Galrotro.Data.QualaliaExitMode.None;
            this.CheckOpcoEulaWait = true;
            this.ProgramStarted = System.DateTime.Now;
            this.Explicitly = false;
        }

        #endregion Constructors and Destructors

        #region Public Static Methods

        /// <summary>
        /// Singleton pattern to get QUALALIA status.
        /// </summary>
        /// <returns>
        /// </returns>
        public static QualaliaStatus GetQualaliaStatus()
        {
            lock (singletonLock)
            {
                // Lazy creation under the lock, so all threads share one QualaliaStatus.
                if (qualaliaStatus == null)
                {
                    qualaliaStatus = new QualaliaStatus();
                }

                // While ServiceFound is false, every call to GetQualaliaStatus queries the service
                // controller again; once it is true, it is never rechecked here.
                if (!qualaliaStatus.ServiceFound) // @bug: do not display the balloon a second time
                {
                    qualaliaStatus.ServiceFound = QualaliaStatus.IsService();
                }

                return qualaliaStatus;
            }
        }

        #endregion Public Static Methods

        /// <summary>
        /// The initialize.
        /// </summary>
        public void Initialize()
        {
            string msg = string.Empty;

            string[] cmdLine = System.Environment.GetCommandLineArgs();

            // Counts arguments after the executable path: none means a visible start, exactly one
            // must be a known switch, and anything else is logged to the event log and aborts
            // startup with an ApplicationException.
            switch (cmdLine.Length - 1)
            {
                case 0:
                    // Normal Mode
                    qualaliaStatus.StartMode = L0QualaliaStartMode.Visible;
                    break;
                case 1:
                    // Only the exact, case-sensitive token "/silent" selects AutoStart; "/SILENT"
                    // or "/silent " falls through to the invalid-parameter branch and throws.
                    if (cmdLine[1] == SILENT)
                    {
                        qualaliaStatus.StartMode = L0QualaliaStartMode.AutoStart; // One of /silent or /svc
                        // Polls the service once a second for up to 120 tries, about two minutes,
                        // so an autostart launched before the service is running waits for it; if
                        // it never appears, startup continues with ServiceFound still false.
                        for (int i = 0; !qualaliaStatus.ServiceFound && i < 120; i++) // Wait max. 2 minutes, until service is started...
                        {
                            qualaliaStatus.ServiceFound = QualaliaStatus.IsService();
                            if (!qualaliaStatus.ServiceFound)
                            {
                                System.Threading.Thread.Sleep(1000); 
                            }
                        }

                        // PRB: Do not ask service, just assume, service restarts us!
                    }
                    else if (cmdLine[1] == VMCSILENT)
                    {
                        qualaliaStatus.StartMode = L0QualaliaStartMode.Silent;
                    }
                    else
                    {
                        msg = "Invalid start param:" + cmdLine[1];
                        Galrotro.Common.EventLogHandler.Write(msg, false, System.Diagnostics.EventLogEntryType.Error);
                        throw new System.ApplicationException(msg);
                    }

                    break;
                default:
                    msg = "Invalid start params";
                    Galrotro.Common.EventLogHandler.Write(msg, false, System.Diagnostics.EventLogEntryType.Error);
                    throw new System.ApplicationException(msg);
            }

            // Runs after StartMode is set, so a throw for invalid arguments above leaves other
            // instances untouched.
            this.KillRunningInstance();

            // Only AutoStart and Silent count as hidden, so a Visible start is recorded as manual.
            if (!this.IsHidden) // means: START Explicit
            {
                WasManualStart = true;
            }
        }

        /// <summary>
        /// The is service.
        /// </summary>
        /// <returns>
        /// </returns>
        private static bool IsService()
        {
            System.ServiceProcess.ServiceController sc = null;
            try
            {
                sc = new System.ServiceProcess.ServiceController(CommonStrings.NtServiceProcessName);
                // Only a Running state counts; a service that is missing, not accessible or in any
                // other state yields false, and the controller is always disposed.
                return sc.Status == System.ServiceProcess.ServiceControllerStatus.Running;
            }
            catch (System.NotImplementedException)
            {
                // Mono has no service control manager: mono-service, which runs the service there,
                // keeps the service's process id in this lock file while it runs.
                string lockFile = "/tmp/" + CommonStrings.NtServiceProcessName + ".lock";
                return System.IO.File.Exists(lockFile) && System.IO.Directory.Exists("/proc/" + System.IO.File.ReadAllText(lockFile).Trim());
            }
            catch
            {
                return false;
            }
            finally
            {
                if (sc != null)
                {
                    sc.Dispose();
                }
            }
        }

        private static readonly bool IsMono = System.Type.GetType("Mono.Runtime") != null;

        private static readonly string MainLockFile = "/tmp/" + CommonStrings.MainProcessName + ".lock";

        /// <summary>Mono: whether another live process holds the lock file.</summary>
        private static bool IsRunningElsewhere()
        {
            string id = System.IO.File.Exists(MainLockFile) ? System.IO.File.ReadAllText(MainLockFile).Trim() : string.Empty;
            return id.Length > 0 && id != System.Diagnostics.Process.GetCurrentProcess().Id.ToString() && System.IO.Directory.Exists("/proc/" + id);
        }

        /// <summary>
        /// @note: As long no multiple profiles are supported, multiple instances are NOT supported!
        /// </summary>
        /// <returns>
        /// </returns>
        public bool AcquireQualaliaMutex()
        {
            try
            {
                // The window message is registered before the mutex, so SystemMessage is set even
                // when another instance already owns the mutex and is signalled below.
                this.SystemMessage = (int)Galrotro.Base.Win32.User32Dll.CliRegisterWindowMessageW(CommonStrings.GuiThreadName);

                bool createdNew;
                // Requests initial ownership; createdNew is false when another process already
                // holds the named mutex, and in that case this handle does not own it.
                this.qualaliaMutex = new System.Threading.Mutex(true, CommonStrings.SilentMutexName, out createdNew);
                if (createdNew && IsMono)
                {
                    // Mono shares named mutexes only within one process: there the running instance
                    // keeps its process id in a lock file, as mono-service does for the service.
                    createdNew = !IsRunningElsewhere();
                    if (createdNew)
                    {
                        System.IO.File.WriteAllText(MainLockFile, System.Diagnostics.Process.GetCurrentProcess().Id.ToString());
                    }
                }
                if (createdNew)
                {
                    qualaliaMutexAcquired = true;
                }
                else
                {
                    // A second start wakes the running instance and brings it to the front instead
                    // of starting twice; the caller gets false.
                    Galrotro.Common.EventLogHandler.Write("Mobile Broadband is already running (AcquireQualaliaMutex)", false, System.Diagnostics.EventLogEntryType.Information);

                    // @bug: SendMessage does not work, because the wParam and lParam of the SendMessage(WM_QUERYENDSESSION) doesn't 
                    // make it send to MISALIA!!! Hupps, doing IDE-Attach of MISALIA .exe helped the first time...
                    BroadcastSystemMessage(this.SystemMessage);
                    Tools.RestoreProgram(CommonStrings.MainProcessName);

                    qualaliaMutexAcquired = false;
                }
            }
            catch (System.UnauthorizedAccessException)
            {
                // An UnauthorizedAccessException on opening the named mutex is treated as another
                // user session holding it, and this session still proceeds as if it had acquired
                // the mutex.
                Galrotro.Common.EventLogHandler.Write("FastUserSwitch!", true, System.Diagnostics.EventLogEntryType.Information);
                this.FastUserSwitch = true;
                qualaliaMutexAcquired = true;
            }
            catch (System.Exception ex)
            {
                Galrotro.Common.EventLogHandler.Write(ex.Message, false, System.Diagnostics.EventLogEntryType.Error);
                qualaliaMutexAcquired = false;
            }

            // qualaliaMutexAcquired is static while qualaliaMutex belongs to the instance; ReleaseQualaliaMutex
            // relies on it to decide whether ReleaseMutex may be called.
            return qualaliaMutexAcquired;
        }

        /// <summary>
        /// The msg.
        /// </summary>
        /// <param name="msg">
        /// The msg.
        /// </param>
        /// <returns>
        /// </returns>
        private static bool BroadcastSystemMessage(int msg)
        {   // @bug: SendMessage does not work, because the wParam and lParam of the SendMessage(WM_QUERYENDSESSION) doesn't 
            // make it send to MISALIA!!! Hupps, doing IDE-Attach of MISALIA .exe helped the first time...
            // Found BroadcastSystemMessage online... Will send it!

            try
            {
                const uint BSF_FORCEIFHUNG = 0x00000020;
                const uint BSF_POSTMESSAGE = 16;
                uint BSF_FLAGS;

                // Combines the two flags to 0x30, posting the message without waiting, even to
                // windows that are hung.
                BSF_FLAGS = BSF_FORCEIFHUNG | BSF_POSTMESSAGE;

                {
                    int result;

                    uint FLAGS = BSF_FLAGS;
                    // Bits 3 and 4 select the recipient groups passed to BroadcastSystemMessageW
                    // as a combined mask of 0x18; the call may update this value in place because
                    // it is passed by ref.
                    uint recipient = (1 << 4) | (1 << 3);

                    result = Galrotro.Base.Win32.User32Dll.CliBroadcastSystemMessageW(FLAGS, ref recipient, (uint)msg, System.IntPtr.Zero, System.IntPtr.Zero);

                    Utilities.Logger.Log(TraceLevel.Info, "BroadcastSystemMessage: " + msg + " returns " + result);
                    // Returns true whenever the call itself did not throw; the native result is
                    // only logged.
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                Utilities.Logger.Log(TraceLevel.Error, ex);
                return false;
            }
        }

        /// <summary>
        /// The release qualalia mutex.
        /// </summary>
        public void ReleaseQualaliaMutex()
        {
            if (this.qualaliaMutex != null)
            {
                // ReleaseMutex is only valid on the thread that owns the mutex, so a handle that
                // only opened an existing mutex, or the fast-user-switch case, is just closed.
                if (qualaliaMutexAcquired)
                {
                    if (IsMono)
                    {
                        System.IO.File.Delete(MainLockFile);
                    }
                    this.qualaliaMutex.ReleaseMutex();
                    this.qualaliaMutex.Close();
                    Utilities.Logger.Log(TraceLevel.Info, "QualaliaMutex released & closed");
                }
                else
                {
                    this.qualaliaMutex.Close();
                    Utilities.Logger.Log(TraceLevel.Info, "QualaliaMutex closed");
                }

                // Clearing the field makes a second call only log "already released".
                this.qualaliaMutex = null;
            }
            else
            {
                Utilities.Logger.Log(TraceLevel.Info, "QualaliaMutex already released");
            }
        }

        /// <summary>
        /// Kills any other running instance of MISALIA, which has another ProcessId.
        /// </summary>
        private void KillRunningInstance()
        {
            // Up to 15 passes over the process list: the first five only log and wait, and from
            // the sixth pass on (loop below 10) other copies are killed, giving them time to exit
            // on their own first.
            bool found = false;
            int loop = 15;
            System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
            int myId = currentProcess.Id;
            currentProcess.Dispose();

            do
            {
                found = false;
                System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(CommonStrings.MainProcessName);
                foreach (System.Diagnostics.Process p in processes)
                {
                    try
                    {
                        // Skips this process by id, since GetProcessesByName also returns the
                        // current process when it runs under the same name.
                        if (p.Id != myId)
                        {
                            found = true;
                            Utilities.Logger.Log(TraceLevel.Verbose, "KillRunningInstance: Other MISALIA " + p.Id.ToString() + " still running");
                            if (loop < 10)
                            {
                                p.Kill();
                                Utilities.Logger.Log(TraceLevel.Verbose, "KillRunningInstance: kill other MISALIA");
                            }

                            // Each other copy found adds a 200 ms pause, so 15 passes with one
                            // stray copy wait about 3 seconds at most.
                            System.Threading.Thread.Sleep(200);
                        }
                    }
                    catch (Win32Exception w32e)
                    {
                        // A Win32Exception, for example when Kill is refused, ends the search at
                        // once and sets ExitGUI, and the remaining Process objects in this array
                        // are not disposed.
                        Utilities.Logger.Log(TraceLevel.Verbose, "KillRunningInstance: Other MISALIA " + p.Id.ToString() + " still running." + w32e.Message);
                        this.ExitGUI = true;
                        return;
                    }
                    catch (System.Exception ex)
                    {
                        Utilities.Logger.Log(TraceLevel.Verbose, ex, "KillRunningInstance"); // if this access denied, process didn't exit because of fastAPI Test
                    }

                    p.Dispose();
                }

                loop--;
            }
            while (found && loop > 0);
        }
    }

    #endregion QualaliaStatus

    #region ServerCertificateData

    /// <summary>
    /// Contains server certificate data from QUALALIA profile, used for server cert verification in WISPr plugin.
    /// </summary>
    [System.Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ServerCertificateData : IL0OpcoWlanServerCertificate
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServerCertificateData" /> class.
        /// </summary>
        public ServerCertificateData()
        {
            Fingerprint = string.Empty;
            PublicKey = string.Empty;
        }
                
        /// <summary>
        /// Gets or sets Fingerprint.
        /// </summary>
        [XmlAttribute("Fingerprint")]
        public string Fingerprint { get; set; }

        /// <summary>
        /// Gets or sets PublicKey.
        /// </summary>
        [XmlAttribute("PublicKey")]
        public string PublicKey { get; set; }

        /// <summary>
        /// To string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("[Fingerprint={0};PublicKey={1}]", Fingerprint, PublicKey);
        }
    }

    #endregion ServerCertificateData

    #region WlanAuth

    /// <summary>
    /// Generic operator defined network authentication class
    /// used to select network authentication algorithm and
    /// provide credential like user name password.
    /// </summary>
    [ComVisible(false)]
    [System.Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class WlanAuth : IL0OpcoWlanAuthentication
    {
    }

    #endregion WlanAuth

    #region WisprData

    /// <summary>
    /// Contains data from QUALALIA profile, used for plugin loading and authentication.
    /// </summary>
    [ComVisible(false)]
    [System.Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class WisprData : WlanAuth, IL0OpcoWlanWispr
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WisprData" /> class.
        /// </summary>
        public WisprData()
        {
            Login = string.Empty;
            ServerCertificateInternal = new ServerCertificateData();
        }

        /// <summary>
        /// Gets or sets Login.
        /// </summary>
        [XmlAttribute("Login")]
        public string Login { get; set; }

        /// <summary>
        /// Gets or sets ServerCertificateInternal.
        /// </summary>
        [XmlElement("ServerCertificate", typeof(ServerCertificateData))]
        public ServerCertificateData ServerCertificateInternal { get; set; }

        /// <summary>
        /// Gets ServerCertificate.
        /// </summary>
        [XmlIgnore]
        public IL0OpcoWlanServerCertificate ServerCertificate { get { return ServerCertificateInternal; } }

        /// <summary>
        /// To string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("[Login={0};ServerCertificate={1}]", Login, ServerCertificateInternal.ToString());
        }
    }

    #endregion WisprData

    /// <summary>
    /// Represents a wireless device
    /// </summary>
    [ComVisible(false)]
    [System.Serializable]
    public class WlanDevice
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WlanDevice"/> class.
        /// </summary>
        public WlanDevice()
        {
            Id = System.Guid.Empty;
            Name = string.Empty;
            PreferredProfiles = new List<WlanProfile>();
            OtherProfiles = new List<WlanProfile>();
        }

        /// <summary>
        /// Gets or sets Id.
        /// </summary>
        [XmlAttribute("Id")]
        public string IdString
        {
            // Writes the Guid in the standard "D" format; on reading, any text that does not parse
            // becomes Guid.Empty without an error.
            get { return Id.ToString(); }
            set
            {
                System.Guid g;
                bool validGuid = System.Guid.TryParse(value, out g);
                if (!validGuid)
                {
                    g = System.Guid.Empty;
                }

                Id = g;
            }
        }
        
        /// <summary>
        /// Gets or sets Id.
        /// </summary>
        [XmlIgnore]
        public System.Guid Id { get; set; }

        /// <summary>
        /// Gets or sets Name.
        /// </summary>
        [XmlAttribute("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets PreferredProfiles.
        /// </summary>
        public List<WlanProfile> PreferredProfiles { get; set; }

        /// <summary>
        /// Gets or sets OtherProfiles.
        /// </summary>
        public List<WlanProfile> OtherProfiles { get; set; }

        /// <summary>
        /// To string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string preferredProfilesStr = ToString(PreferredProfiles);
            string otherProfilesStr = ToString(OtherProfiles);
            string s = string.Format("[Id={0};Name={1};PreferredProfiles={2};OtherProfiles={3}]", Id.ToString(), Name, preferredProfilesStr, otherProfilesStr);
            return s;
        }

        /// <summary>
        /// To string.
        /// </summary>
        /// <param name="profileList"></param>
        /// <returns></returns>
        private string ToString(List<WlanProfile> profileList)
        {
            int iCount = profileList.Count;
            System.Text.StringBuilder sb = new System.Text.StringBuilder("[Count=", 200);
            sb.Append(iCount);
            for (int i = 0; i < iCount; ++i)
            {
                string sTemp = profileList[i].ToString();
                sb.AppendFormat(";Profile_{0}={1}", i.ToString(), sTemp);
            }

            sb.Append("]");
            return sb.ToString();
        }
    }

    /// <summary>
    /// Container for all available devices
    /// </summary>
    [ComVisible(false)]
    [System.Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class WlanDevices
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WlanDevices" /> class.
        /// </summary>
        public WlanDevices()
        {
            this.WlanDeviceList = new List<WlanDevice>();
        }

        /// <summary>
        /// Gets or sets WlanDevice.
        /// </summary>
        [XmlElement("WlanDevice", typeof(WlanDevice))]
        public List<WlanDevice> WlanDeviceList { get; set; }

        /// <summary>
        /// To string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            try
            {
                int iCount = this.WlanDeviceList.Count;

                System.Text.StringBuilder sb = new System.Text.StringBuilder("[Count=", 240);
                sb.Append(iCount);

                // Get each WLAN device and save the information
                for (int i = 0; i < iCount; ++i)
                {
                    string temp = this.WlanDeviceList[i].ToString();
                    sb.AppendFormat(";Device_{0}={1}", i.ToString(), temp);
                }

                sb.Append("]");
                return sb.ToString();
            }
            catch (System.Exception ex)
            {
                // ToString catches every error and returns it as text, for example when the list
                // was set to null.
                return "WlanDevices:Error=" + ex.ToString();
            }
        }
    }

    /// <summary>
    /// Represents a WLAN profile
    /// Stored in Wireless Zero Configuration inside operating system.
    /// Useful for profile/preffered devices selection and auto connect.
    /// </summary>
    [ComVisible(false)]
    [System.Serializable]
    public sealed class WlanProfile : IL0UserWlanProfile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WlanProfile" /> class.
        /// </summary>
        public WlanProfile()
        {
            this.Name = string.Empty;
            this.Ssid = string.Empty;
            this.AutoVpn = false;
        }

        /// <summary>
        /// Gets or sets Name.
        /// </summary>
        [XmlAttribute("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Ssid.
        /// </summary>
        [XmlAttribute("SSID")]
        public string Ssid { get; set; }

        /// <summary>
        /// Gets or sets AutoVpn.
        /// </summary>
        [XmlIgnore]
        public bool AutoVpn { get; set; }

        /// <summary>
        /// Gets or sets AutoVpn.
        /// </summary>
        [XmlAttribute("AutoVPN")]
        public string AutoVpnString
        {
            get { return AutoVpn ? "true" : "false"; }
            set
            {
                    // Matching is exact and case-sensitive, so "True", "1" or null all give false.
                    switch (value)
                    {
                        case "true":
                        AutoVpn = true;
                        break;
                        case "false":
                        AutoVpn = false;
                        break;
                        default:
                        AutoVpn = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// To string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string s = string.Format("[Name={0};Ssid={1};AutoVpn={2}]",
                this.Name, this.Ssid, this.AutoVpn.ToString());
            return s;
        }
    }

    /// <summary>
    /// Installation state of a product.
    /// </summary>
    internal enum InstallState
    {
        NotUsed = -7,
        BadConfig = -6,
        Incomplete = -5,
        SourceAbsent = -4,
        MoreData = -3,
        InvalidArg = -2,
        Unknown = -1,
        Broken = 0,
        Advertised = 1,
        /// <summary>
        /// Removed and Advertised share the value 1, so converting 1 back to a name cannot tell
        /// them apart.
        /// </summary>
        Removed = 1,
        Absent = 2,
        Local = 3,
        Source = 4,
        Default = 5,
    }

    /// <summary>
    /// Action to take after a message was received.
    /// </summary>
    public enum MessagePostAction
    {
        MessageBox = 0,
        Browser = 1,
        Plugin = 2,
        HomeZone = 3,
        MSISDN = 4,
        Voucher = 5,
        Balance = 6,
        Update = 7,
        Ignore = 8,
    }
}
