namespace Galrotro.Platform
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Design;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Runtime.Remoting.Messaging;
    using System.Text;
    using System.Threading;
    using System.Xml.Serialization;

    using Galrotro.Base.Contracts;
    using Galrotro.Common;
    using Galrotro.Data;
    using Galrotro.LogEngine;

    #region QualaliaProgram

    /// <summary>
    /// Represents a program/application.
    /// </summary>
    [Serializable, TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class QualaliaProgram : IQualaliaProgram
    {
        /// <summary>Static name for "ClientType"</summary>
        private const string CLIENTTYPE = "ClientType";

        /// <summary>Size of the Win32 icon</summary>
        private const int SIZE16 = 16;

        /// <summary>Size of the Win32 icon</summary>
        private const int SIZE24 = 24;

        /// <summary>Size of the Win32 icon</summary>
        private const int SIZE32 = 32;

        /// <summary>String, path must start with this string indicating we want to read from the registry</summary>
        private const string UseRegistry = "HKEY_";

        /// <summary>Maximum number of character in a path string</summary> /// <remarks> Defined in the Win32 header file</remarks>
        private const int MaxPath = 260;

        /// <summary>Maximum number of character in a type name string</summary> /// <remarks> Defined in the Win32 header file</remarks>
        private const int MaxType = 80;

        #region variables

        /// <summary>The logical name</summary>
        private string name;

        /// <summary>Should a reminder pop-up be shown when this application starts?</summary>
        private L0Reminder showStartReminder;

        /// <summary>Start mode of application</summary>
        private L0StartModus startMode;

        /// <summary>Type of application</summary>
        private L0ApplicationType programType;

        /// <summary>Flags where to create this program</summary>
        private L0Destination createIn;

        /// <summary>When the program should be minimized</summary>
        private bool minimize;

        /// <summary>Index because of stable sort required</summary>
        private int index;

        /// <summary>Path to image (icon) </summary>
        private string imagePath;

        /// <summary>
        /// Process currently running for this program, or null if none
        /// This has to be not serializable, since it is not clonable !! Means if a vmcprogramlist object is copied
        /// it fails since it is not serializable !!
        /// please handle this in case you really serialize a vmcprogram !!
        /// </summary>
        [NonSerialized] private QualaliaProcess process;

        [DllImport("Shell32", CharSet = CharSet.Auto)]
        private static extern int ExtractIconEx([MarshalAs(UnmanagedType.LPTStr)] string sizeOfTheIcon,
            int iconIndex, IntPtr[] largeIcons, IntPtr[] smallIcons, int numberOfIcons);

        #endregion variables

        #region SHFILEINFO structure

        /// <summary>
        /// Information about a file system object. For more info
        /// see Platform SDK Shell Basics.
        /// </summary>
        private struct SHFILEINFO
        {
            /// <summary>
            /// the icon
            /// </summary>
            public IntPtr IconHandle;

            /// <summary>
            /// icon index
            /// </summary>
            public int IconNumber;

            /// <summary>
            /// flags - attributes
            /// </summary>
            public uint Attributes;

            /// <summary>
            /// the display name
            /// </summary>
            [
            MarshalAs(UnmanagedType.ByValTStr,
            SizeConst =
                MaxPath)]
            public string DisplayName;

            /// <summary>the type name</summary>
            [
            MarshalAs(UnmanagedType.ByValTStr,
            SizeConst =
                MaxType)]
            public string TypeName;

            /// <summary>
            /// Convenience constructor
            /// </summary>
            /// <param name="b">bool</param>
            public SHFILEINFO(bool b)
            {
                // A struct constructor must assign every field; the bool parameter exists only to
                // allow a constructor at all.
                this.IconHandle = IntPtr.Zero;
                this.IconNumber = 0;
                this.Attributes = 0;
                this.DisplayName = string.Empty;
                this.TypeName = string.Empty;
            }
        }

        #endregion SHFILEINFO structure

        #region SHGFI flags

        /// <summary>Enumeration values for the flags parameter of SHGetFileInfo</summary>
        [Flags]
        private enum SHGFI
        {
            /// <summary>get icon</summary>
            Icon = 0x000000100,

            /// <summary>get display name</summary>
            DisplayName = 0x000000200,

            /// <summary>get type name</summary>
            TypeName = 0x000000400,

            /// <summary>get attributes</summary>
            Attributes = 0x000000800,

            /// <summary>get icon location</summary>
            IconLocation = 0x000001000,

            /// <summary>return exe type</summary>
            ExeType = 0x000002000,

            /// <summary>get system icon index</summary>
            SysIconIndex = 0x000004000,

            /// <summary>put a link overlay on icon</summary>
            LinkOverlay = 0x000008000,

            /// <summary>show icon in selected state</summary>
            Selected = 0x000010000,

            /// <summary>show icon with SFGAO_LINK,SFGAO_SHARE etc</summary>
            Attr_Specified = 0x000020000,

            /// <summary>get large icon</summary>
            LargeIcon = 0x000000000,

            /// <summary>get small icon</summary>
            SmallIcon = 0x000000001,

            /// <summary>get open icon</summary>
            OpenIcon = 0x000000002,

            /// <summary>get shell size icon</summary>
            ShellIconize = 0x000000004,

            /// <summary>pszPath is a pidl</summary>
            PIDL = 0x000000008,

            /// <summary>use passed dwFileAttribute</summary>
            UseFileAttributes = 0x000000010,

            /// <summary>apply the appropriate overlays</summary>
            AddOverlays = 0x000000020,

            /// <summary>Get the index of the overlay</summary>
            OverlayIndex = 0x000000040,
        }

        #endregion SHGFI flags

        #region public methods

        #region ctor

        /// <summary>
        /// Creates a new instance of QualaliaProgram.
        /// This must exist before serialization begins and hence null cannot be set for the other members and there must be a parameterless constructor.
        /// </summary>
        public QualaliaProgram()
        {
            // UniqueId is not serialized, so every construction, including deserialization, gets a
            // new id.
            this.UniqueId = Guid.NewGuid();
            this.name = string.Empty;
            this.Path = string.Empty;
            this.Param = string.Empty; // Default values for required (non-null) fields for serialization
            this.showStartReminder = L0Reminder.None;
            this.startMode = L0StartModus.Manual;
            this.programType = L0ApplicationType.User;
            this.Text = string.Empty;
            this.Tooltip = string.Empty;
            // int.MaxValue puts a program without an explicit index after all indexed ones under
            // an ascending stable sort.
            this.index = int.MaxValue;
            this.imagePath = string.Empty;

            // Locs and Plugin start as empty objects rather than null. NotExist, by contrast,
            // stays null until it is set.
            this.Locs = new Localisations();
            this.Plugin = new QualaliaPlugin();
            this.createIn = L0Destination.None;
            this.process = null;
        }

        /// <summary>
        /// Initializes a new instance of the QualaliaProgram class.
        /// </summary>
        /// <param name="name">The logical name of this program.</param>
        /// <param name="programPath">Path to the executable.</param>
        /// <param name="param">Parameters this program should be started with.</param>
        /// <param name="showStartReminder">Should a reminder dialog be shown when start?</param>
        /// <param name="buttonText">Text the button should have in the action bar.</param>
        /// <param name="buttonTooltip">Tooltip text for the button.</param>
        public QualaliaProgram(string name, string programPath, string param, L0Reminder showStartReminder, string buttonText, string buttonTooltip)
                : this()
        {
            // Only the name is checked; a null path, parameter or text is stored as given.
            if (name == null)
            {
                throw new ArgumentNullException(@"name");
            }
            this.name = name;
            this.Path = programPath;
            this.Param = param;
            this.showStartReminder = showStartReminder;
            this.startMode = L0StartModus.Manual;
            this.Text = buttonText;
            this.Tooltip = buttonTooltip;
            this.imagePath = string.Empty;
        }
        #endregion ctor

        #region Properties

        /// <summary>Gets or sets the path.</summary>
        /// <value>The path.</value>
        [Editor(typeof(ExeFileNameEditorHelper), typeof(UITypeEditor))]
        public string Path { get; set; }

        /// <summary>Gets or sets the settings.</summary>
        /// <value>The settings.</value>
        public string Param { get; set; }

        /// <summary>Gets or sets the text.</summary>
        /// <value>The text.</value>
        public string Text { get; set; }

        /// <summary>
        /// Tells the XML serializer whether to write Text: an empty text is left out.
        /// </summary>
        /// <returns>true if Text holds a value.</returns>
        public bool ShouldSerializeText()
        {
            return !string.IsNullOrEmpty(this.Text);
        }

        /// <summary>Gets or sets the tooltip.</summary>
        /// <value>The tooltip.</value>
        public string Tooltip { get; set; }

        /// <summary>Gets or sets the image.</summary>
        /// <value>The image.</value>
        [Editor(typeof(ImageFileNameEditorHelper),
            typeof(UITypeEditor))]
        public string Image
        {
            get
            {
                return this.imagePath;
            }
            set
            {
                this.imagePath = value;
            }
        }

        /// <summary>Gets or sets the localisations.</summary>
        /// <value>The localisations.</value>
        [Browsable(false)]
        public Localisations Locs { get; set; }

        /// <summary>Gets or sets the plug-in.</summary>
        /// <value>The plug-in.</value>
        [Browsable(false)]
        public QualaliaPlugin Plugin { get; set; }

        /// <summary>Gets or sets the alternative settings used when the program doesn't exist.</summary>
        /// <value>The alternative settings.</value>
        [Browsable(false)]
        public GenericProperties NotExist { get; set; }

        #region Attributes

        /// <summary>Gets or sets the name.</summary>
        /// <value>The name.</value>
        [XmlAttribute("Name")]
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>Gets or sets the connectivity reminder.</summary>
        /// <value>The connectivity reminder.</value>
        [XmlIgnore]
        public L0Reminder ConnectivityReminder
        {
            get
            {
                return this.showStartReminder;
            }
            set
            {
                this.showStartReminder = value;
            }
        }

        /// <summary>Gets or sets the mode.</summary>
        /// <value>The mode.</value>
        [XmlIgnore]
        public L0StartModus Mode
        {
            get
            {
                return this.startMode;
            }
            set
            {
                this.startMode = value;
            }
        }

        /// <summary>Gets or sets the type of the program.</summary>
        /// <value>The type of the program.</value>
        [XmlIgnore]
        public L0ApplicationType ProgramType
        {
            get
            {
                return this.programType;
            }
            set
            {
                this.programType = value;
            }
        }

        /// <summary>Gets or sets the connectivity reminder as it stands in the XML file.</summary>
        /// <value>The name of the reminder; a name that L0Reminder does not know leaves the reminder as it is.</value>
        [XmlAttribute("Reminder"), Browsable(false)]
        public string ConnectivityReminderString
        {
            get
            {
                return this.showStartReminder.ToString();
            }
            set
            {
                L0Reminder reminder;
                if (Enum.TryParse(value, out reminder))
                {
                    this.showStartReminder = reminder;
                }
            }
        }

        /// <summary>Gets or sets the mode as it stands in the XML file.</summary>
        /// <value>The name of the mode; a name that L0StartModus does not know leaves the mode as it is.</value>
        [XmlAttribute("Mode"), Browsable(false)]
        public string ModeString
        {
            get
            {
                return this.startMode.ToString();
            }
            set
            {
                L0StartModus mode;
                if (Enum.TryParse(value, out mode))
                {
                    this.startMode = mode;
                }
            }
        }

        /// <summary>Gets or sets the type of the program as it stands in the XML file.</summary>
        /// <value>The name of the type; a name that L0ApplicationType does not know leaves the type as it is.</value>
        [XmlAttribute("Type"), Browsable(false)]
        public string ProgramTypeString
        {
            get
            {
                return this.programType.ToString();
            }
            set
            {
                L0ApplicationType type;
                if (Enum.TryParse(value, out type))
                {
                    this.programType = type;
                }
            }
        }

        /// <summary>
        /// When the program starts should it be minimized?
        /// </summary>
        [Browsable(false), XmlAttribute("Minimize")]
        public bool Minimize
        {
            get
            {
                return this.minimize;
            }
            set
            {
                this.minimize = value;
            }
        }

        /// <summary>Gets or sets the index.</summary>
        /// <value>The index.</value>
        [XmlAttribute("I"), Browsable(false)]
        public int Index
        {
            get
            {
                return this.index;
            }
            set
            {
                this.index = value;
            }
        }

        /// <summary>
        /// Gets or sets the create in.
        /// </summary>
        /// <value>The create in.</value>
        [DefaultValue(L0Destination.None),
        XmlAttribute("CreateIn"), TypeConverter(typeof(FlagsEnumConverter))]
        public L0Destination CreateIn
        {
            get
            {
                return this.createIn;
            }
            set
            {
                this.createIn = value;
                if (value == L0Destination.None)
                {
                    this.createIn = L0Destination.None;
                }
            }
        }
        #endregion Attributes

        #endregion Properties

        #endregion public methods

        #region Methods

        #region New properties

        /// <summary>
        /// Gets a unique Id
        /// </summary>
        [Browsable(false), XmlIgnore]
        public Guid UniqueId { get; private set; }

        /// <summary>
        /// Gets the cached process object (or null if the program is not running now).
        /// </summary>
        [XmlIgnore, Browsable(false)]
        public Process RunningProcess
        {
            get
            {
                // This is null both when the program was never started here and when the process
                // object has no running process.
                return this.process == null ? null : this.process.RunningProcess;
            }
        }

        /// <summary>
        /// Gets profile which was used for last connect
        /// </summary>
        [Browsable(false), XmlIgnore]
        public ChannelType Channel { get; internal set; }

        /// <summary>
        /// The localized VPN button text, set by the core before it names a VPN program.
        /// </summary>
        [Browsable(false), XmlIgnore]
        public string StringsBtnTextVPN { get; set; }
        #endregion New properties

        /// <summary>
        /// Gets a small icon for this program.
        /// </summary>
        /// <param name="size">Size of the image</param>
        /// <returns>The icon, or null.</returns>
        public Image ProgramImage(int size)
        {
            try
            {
                // Inbuilt operator programs never have an icon of their own, so the caller gets
                // null.
                if (this.IsInbuilt)
                {
                    return null;
                }

                Image exeIcon = null;
                Icon largeIcon = null;

                if (string.IsNullOrEmpty(this.imagePath))
                {
                    // ExtractIconEx only serves 16 and 32 pixel icons, so a 24 pixel image is
                    // built from the 32 pixel icon and scaled down. For example, a 32x32 icon
                    // becomes a 24x24 bitmap.
                    if (size == SIZE24)
                    {
                        largeIcon = this.ProgramIcon(this.Path, SIZE32, 0);
                        if (largeIcon != null)
                        {
                            exeIcon = largeIcon.ToBitmap();
                            if (exeIcon.Height != SIZE24)
                            {
                                exeIcon = new Bitmap(exeIcon, SIZE24, SIZE24);
                            }
                        }
                    }
                    else
                    {
                        largeIcon = this.ProgramIcon(this.Path, size, 0);
                        if (largeIcon != null)
                        {
                            exeIcon = largeIcon.ToBitmap();
                        }
                    }
                }
                else
                {
                    string pathSubstituted = string.Empty;

                    // A resource image wins over a file path of the same name and is returned
                    // without the final resize.
                    exeIcon = Utilities.ReadImageFromResource(this.imagePath, size);
                    if (exeIcon != null)
                    {
                        return exeIcon;
                    }

                    // The image path must resolve through special folder substitution to a
                    // non-empty path. Otherwise exeIcon stays null and the alternative image is
                    // tried.
                    if (EnvironmentData.GetInstance().FileSystem.SpecialFolder(this.imagePath, ref pathSubstituted) && !string.IsNullOrEmpty(pathSubstituted))
                    {
                        FileInfo fi = new FileInfo(pathSubstituted);
                        if (fi.Exists)
                        {
                            if (fi.Extension.Equals(".ico", StringComparison.OrdinalIgnoreCase))
                            {
                                Icon userImageIcon;

                                userImageIcon = new Icon(pathSubstituted);
                                // The Icon(Icon, width, height) constructor picks the closest
                                // image the .ico file contains. The bitmap can still differ in
                                // size, which the resize at the end handles.
                                if (userImageIcon.Height != size)
                                {
                                    userImageIcon = new Icon(userImageIcon, size, size);
                                }
#pragma warning disable SiAUTO600 // Dispose objects before losing scope
                                exeIcon = userImageIcon.ToBitmap();
#pragma warning restore SiAUTO600 // Dispose objects before losing scope
                            }
                            else
                            {
                                exeIcon = System.Drawing.Image.FromFile(pathSubstituted);
                            }
                        }
                    }
                }

                // The alternative image is only used when neither the configured image nor the
                // program's own icon produced one.
                if (exeIcon == null && this.NotExist != null)
                {
                    exeIcon = this.NotExistImage(size);
                }

                // This final resize covers every source: resource images, files of any size and
                // the alternative image. For example, a 48 pixel PNG requested at 16 comes back as
                // a 16x16 bitmap. Only the height is compared, so a square result is assumed.
                if (exeIcon != null && size != exeIcon.Height)
                {
                    exeIcon = new Bitmap(exeIcon, size, size);
                }

                return exeIcon;
            }
            catch (Exception e)
            {
                Utilities.Logger.Log(TraceLevel.Warning, e, "ProgramImage: " + this.name + " T=" + this.programType);
                return null;
            }
        }

        /// <summary>
        /// Checks whether the program (or its alternative path) exists
        /// </summary>
        /// <returns>true if the program can be started</returns>
        public bool PathExist()
        {
            bool replaceDone = false;
            bool checkExist = true;

            string progPath = this.Path;
            string progParam = this.Param;

            // Plug-in start modes have no executable to look for, so they always count as present.
            if (this.Mode.Equals(L0StartModus.ManualPluginSync) || this.Mode.Equals(L0StartModus.ManualPluginAsync))
            {
                return true;
            }

            try
            {
                progPath = this.GetPathName(progPath, ref progParam, ref replaceDone, ref checkExist);

                // When GetPathName clears checkExist (a URL, or a plug-in with an empty path), the
                // program counts as present without any file check.
                if (checkExist)
                {
                    if (!File.Exists(progPath))
                    {
                        if (this.NotExist == null)
                        {
                            return false;
                        }

                        // With an alternative configured, the program counts as startable as soon
                        // as the alternative has a Path entry. Whether that alternative file
                        // exists is not checked here.
                        GenericProperty notExistPath = this.NotExist["Path"];
                        if (notExistPath == null)
                        {
                            Utilities.Logger.Log(TraceLevel.Error, "QualaliaProg:Path missing for" + this.name + " T=" + this.programType);
                            return false;
                        }
                        return true;
                    }
                    return true;
                }
                return true;
            }
            catch (Exception ex)
            {
                Utilities.Logger.Log(TraceLevel.Error, "QualaliaProg:PathExistError {0} T={1} {2}", this.name, this.programType, ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Starts this program.
        /// </summary>
        public void Start(MobileConnectProfile mcp)
        {
            Utilities.Logger.Log(TraceLevel.Verbose, "QualaliaProg:" + this.name + " ST=" + this.startMode + " T=" + this.programType + "->" + this.Path);

            bool replaceDone = false;
            bool checkExist = true;

            string progPath = this.Path;
            string progParam = this.Param;

            // Special variables are replaced before the plug-in branch, so plug-ins receive the
            // substituted parameters as well.
            if (!string.IsNullOrEmpty(progParam) && mcp != null)
            {
                progParam = Utilities.ReplaceSpecialVars(progParam, mcp);
            }

            if (this.Mode.Equals(L0StartModus.ManualPluginSync) || this.Mode.Equals(L0StartModus.ManualPluginAsync))
            {
                if (mcp != null)
                {
                    this.CallPlugin(progPath, progParam, mcp);
                }
                else
                {
                    Utilities.Logger.Log(TraceLevel.Error, "QualaliaProg:Profile is null");
                }
                return;
            }

            progPath = this.GetPathName(progPath, ref progParam, ref replaceDone, ref checkExist);

            // GetPathName yields an empty path for VPN clients, so their configured Path is used
            // unchanged.
            if (string.IsNullOrEmpty(progPath) && this.programType == L0ApplicationType.VpnClient)
            {
                progPath = this.Path;
            }

            if (checkExist && !File.Exists(progPath))
            {
                if (this.NotExist != null)
                {
                    // The flags are reset so that resolving the alternative path decides anew
                    // whether parameters are folded in and whether the file must exist.
                    replaceDone = false;
                    checkExist = true;

                    GenericProperty notExistPath = this.NotExist["Path"];
                    if (notExistPath == null)
                    {
                        Utilities.Logger.Log(TraceLevel.Error, "QualaliaProg:Path missing");
                        return;
                    }

                    progPath = notExistPath.Val;
                    if (progPath == null)
                    {
                        Utilities.Logger.Log(TraceLevel.Error, "QualaliaProg:Path is null");
                        return;
                    }

                    // An alternative without a Param entry starts with no parameters; the original
                    // parameters are not carried over.
                    GenericProperty notExistParam = this.NotExist["Param"];
                    if (notExistParam == null)
                    {
                        progParam = string.Empty;
                    }
                    else
                    {
                        progParam = notExistParam.Val;
                    }

                    if (progParam == null)
                    {
                        progParam = string.Empty;
                    }

                    if (!string.IsNullOrEmpty(progParam) && mcp != null)
                    {
                        progParam = Utilities.ReplaceSpecialVars(progParam, mcp);
                    }

                    // The alternative path goes through the same resolution as the main one, so it
                    // may also be a URL, a special folder, a default client or a registry entry.
                    progPath = this.GetPathName(progPath, ref progParam, ref replaceDone, ref checkExist);

                    if (checkExist && !File.Exists(progPath))
                    {
                        Utilities.Logger.Log(TraceLevel.Error, "QualaliaProg:Exe " + progPath + " doesn't exist!");
                        return;
                    }
                }
                else
                {
                    Utilities.Logger.Log(TraceLevel.Error, "Path " + progPath + " doesn't exist!");
                    return;
                }
            }

            // The cached process object is reused unless the resolved path differs from the one it
            // was created for. An empty path keeps the existing object.
            if (this.process == null || ((!string.IsNullOrEmpty(progPath) && this.process.ProgramPath != progPath)))
            {
                this.process = new QualaliaProcess(progPath);
            }

            // Parameters already folded into the path or command line (URLs, plug-ins without a
            // path) must not be passed again.
            if (!string.IsNullOrEmpty(progParam) && !replaceDone)
            {
                this.process.Param = progParam;
            }
            this.process.Start();
        }

        /// <summary>
        /// Call this if you want more information about this object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(400);
            string retVal;
            Process running;

            try
            {
                builder.AppendLine("I=" + this.index + " Name=" + this.name
                     + ";Type=" + this.programType + ";Mode=" + this.startMode + ";Path=" + this.Path + ";Par=" + this.Param + ";Reminder=" + this.showStartReminder
                     + Environment.NewLine + "  CreateIn=" + this.CreateIn.ToString() + ";Tooltip=" + this.Tooltip);
                if (this.NotExist != null)
                {
                    builder.Append("  NotExist=").AppendLine(this.NotExist.ToString());
                }

                if (this.Locs != null && this.Locs.LocList.Count > 0)
                {
                    builder.Append("  Locs=").AppendLine(this.Locs.ToString());
                }

                if (this.startMode.Equals(L0StartModus.ManualPluginSync) || this.startMode.Equals(L0StartModus.ManualPluginAsync))
                {
                    if (this.Plugin != null)
                    {
                        builder.Append("  ").AppendLine(this.Plugin.ToString());
                    }
                }

                // Refresh makes HasExited and MainWindowTitle reflect the process now rather than
                // values cached earlier. A failure here is written into the text instead of
                // aborting the dump.
                if (this.process != null)
                {
                    try
                    {
                        running = this.process.RunningProcess;
                        if (running != null)
                        {
                            running.Refresh();
                            builder.Append("  PID=").Append(running.Id.ToString());
                            if (running.HasExited)
                            {
                                builder.AppendLine(" HasExited!");
                            }
                            else
                            {
                                builder.Append(" Title=").AppendLine(running.MainWindowTitle);
                            }
                        }
                        else
                        {
                            builder.AppendLine("  No QualaliaProcess!");
                        }
                    }
                    catch (Exception procExc)
                    {
                        builder.Append("Process Error:").AppendLine(procExc.Message);
                    }
                }

                retVal = builder.ToString();
            }
            catch (Exception e)
            {
                retVal = "Error: " + e.ToString();
            }
            return retVal;
        }

        /// <summary>
        /// Call this if you want a subset of information about this object.
        /// </summary>
        /// <returns></returns>
        public string Print()
        {
            return this.name + " Type=" + this.programType + " Mode=" + this.startMode + " CreateIn=" + this.CreateIn.ToString();
        }

        /// <summary>
        /// clear QualaliaProgram Values and copy those from source, which are not set with standard values
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public QualaliaProgram LogicalCopy(QualaliaProgram source)
        {
            // References are copied, not cloned, so NotExist, Plugin and Locs end up shared with
            // the source. Name, index, type and the running process are kept.
            this.Minimize = source.Minimize;
            this.NotExist = source.NotExist;
            this.Param = source.Param;
            this.Path = source.Path;
            this.Plugin = source.Plugin;
            this.ConnectivityReminder = source.ConnectivityReminder;

            // A VPN client source keeps this program's own button text and tooltip.
            if (source.programType != L0ApplicationType.VpnClient)
            {
                this.Text = source.Text;
                this.Tooltip = source.Tooltip;
            }
            this.Image = source.Image;
            this.Locs = source.Locs;
            this.Mode = source.Mode;
            this.CreateIn = source.CreateIn;

            return this;
        }

        /// <summary>
        /// shows a specific top window of that process
        /// </summary>
        /// <returns>bool</returns>
        public bool MinimizeProgram()
        {
            return this.process != null && this.process.MinimizeProgram();
        }

        /// <summary>
        /// Is this Application Running
        /// </summary>
        /// <returns>Returns a bool value indicating if this is running at this instance</returns>
        public bool IsRunning()
        {
            // A program never started in this session always reports false.
            return this.process != null && this.process.IsRunning();
        }

        /// <summary>
        /// Enables or disabled the shortcut for this program
        /// </summary>
        /// <param name="onOff">True: Create shortcut; False: Shortcut is deleted</param>
        public void SetMode(bool onOff)
        {
            // Turning the shortcut on adds ShortcutView to the existing destinations. Turning it
            // off clears every destination and sets the mode to Never.
            if (onOff)
            {
                this.Mode = L0StartModus.Manual;
                this.CreateIn |= L0Destination.ShortcutView;
            }
            else
            {
                this.Mode = L0StartModus.Never;
                this.CreateIn = L0Destination.None;
            }
        }

        /// <summary>
        /// get different PathNames
        /// </summary>
        /// <param name="progPath">old progPath</param>
        /// <param name="replaceDone">did we already do replaces in PluginHandler ->true</param>
        /// <param name="checkExist">do we need to check existence of file</param>
        /// <returns>gives new path</returns>
        private string GetPathName(string progPath, ref string progParam, ref bool replaceDone, ref bool checkExist)
        {
            string aPath = string.Empty;

            // A plug-in with no path has nothing on disk to check. Marking the parameters as
            // already handled also keeps Start from passing them to the process.
            if (this.Plugin != null && string.IsNullOrEmpty(progPath))
            {
                checkExist = false;
                replaceDone = true;
            }

            // Substitute special folders
            switch (this.programType)
            {
                case L0ApplicationType.User:
                case L0ApplicationType.OpCo:
                    // For an http or https address the parameters are appended directly to the
                    // address. replaceDone is set so Start does not pass them a second time, and
                    // checkExist is cleared because a URL is not a file.
                    if (progPath.StartsWith(CommonStrings.HttpsUriScheme) || progPath.StartsWith(CommonStrings.HttpUriScheme))
                    {
                        aPath = progPath + progParam;
                        replaceDone = true;
                        checkExist = false;
                    }
                    else if (!EnvironmentData.GetInstance().FileSystem.SpecialFolder(progPath, ref aPath))
                    {
                        if (progPath.StartsWith(CLIENTTYPE))
                        {
                            // For a default client the parameters come from the client's command
                            // line and replace the configured ones.
                            aPath = QualaliaProcess.DefaultClients.GetCommandLine(progPath, out progParam);
                        }
                        else if (progPath.StartsWith(UseRegistry))
                        {
                            // A registry path is split only when it holds at least two colons, and
                            // the split is at the last one. For example, "A:B:c.exe" gives key
                            // "A:B" and value "c.exe". With one colon or none, the whole string is
                            // read as the key and regValue stays empty.
                            int indexColon1 = progPath.IndexOf(@":");
                            int indexColon2 = progPath.LastIndexOf(@":");
                            string regKey = progPath;
                            string regValue = string.Empty;

                            if (indexColon1 != indexColon2)
                            {
                                regKey = progPath.Substring(0, indexColon2);
                                regValue = progPath.Substring(indexColon2 + 1, progPath.Length - indexColon2 - 1);
                            }

                            aPath = RegistryData.ReadRegistryEntry(regKey, false);

                            // When the value or the registry result is empty, aPath keeps whatever
                            // the registry read returned, possibly empty. The caller's existence
                            // check then falls through to NotExist, which is why an error is
                            // logged only when no alternative is configured.
                            if (string.IsNullOrEmpty(regValue) || string.IsNullOrEmpty(aPath))
                            {
                                if (this.NotExist == null)
                                {
                                    Utilities.Logger.Log(TraceLevel.Error, "GetPathName {0}: empty registryKey='{1}' or executable='{2}'", this.name, regKey, regValue);
                                }
                                else
                                {
                                    Utilities.Logger.Log(TraceLevel.Verbose, "GetPathName {0}: empty registryKey='{1}' or executable='{2}':", this.name, regKey, regValue + "use alternative path");
                                }
                            }
                            else
                            {
                                // The registry entry is taken as a folder and the value as the
                                // file name inside it.
                                aPath = System.IO.Path.Combine(aPath, regValue);
                            }
                        }
                        else if (File.Exists(progPath))
                        {
                            aPath = progPath;
                        }
                        else if (this.Name == "CheckBalance" || this.Name == "MyAccount" || this.Name == "TopUp")
                        {
                            // Inbuilt Execption
                            aPath = progPath;
                        }
                        else
                        {
                            Utilities.Logger.Log(TraceLevel.Warning, "GetPathName '" + progPath + "' doesn't exist for " + this.name + " T=" + this.programType);
                        }
                    }
                    break;
                // SMS applications ignore the configured Path and always use the environment's SMS
                // application.
                case L0ApplicationType.SmsApplication:
                    aPath = EnvironmentData.GetInstance().FileSystem.SmsApplication;
                    break;
            }

            // Types other than User, OpCo and SmsApplication get an empty path here. Start then
            // falls back to the raw Path only for VPN clients.
            return aPath;
        }

        /// <summary>
        /// Start a plug-in
        /// </summary>
        /// <param name="path"></param>
        /// <param name="param"></param>
        /// <param name="mcp"></param>
        private void CallPlugin(string path, string param, MobileConnectProfile mcp)
        {
            using (Tracer traceTicks = new Tracer("Path=" + path + ";Param=" + param))
            {
                try
                {
                    if (this.Plugin.StartMode == L0StartPlugin.NoStart)
                    {
                        return;
                    }

                    // Only plug-ins set to activate on start are activated here, and only while
                    // inactive. Other start modes must already be active.
                    if (this.Plugin.StartMode == L0StartPlugin.OnStart && this.Plugin.State == L0PluginState.UnActivated)
                    {
                        this.Plugin.Activate();
                    }

                    if (this.startMode == L0StartModus.ManualPluginSync)
                    {
                        this.Plugin.Execute(param, mcp);
                    }
                    else
                    {
                        // The asynchronous mode runs the plug-in on a thread pool thread. Start
                        // returns at once and the caller never sees the result.
                        ThreadPool.QueueUserWorkItem((state) => this.Execute(param, mcp));
                    }
                }
                catch (Exception ex)
                {
                    traceTicks.WriteErrorLine(ex);
                    // The error is traced and then rethrown, so synchronous plug-in failures still
                    // reach the caller of Start.
                    throw;
                }
            }
        }

        private void Execute(object param, MobileConnectProfile mcp)
        {
            //we have to prevent exceptions, and we have handle self!
            try
            {
                this.Plugin.Execute(param, mcp);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets an alternative image for an application which doesn't exist.
        /// </summary>
        /// <param name="size"></param>
        /// <returns>The image.</returns>
        private Image NotExistImage(int size)
        {
            Image exeIcon = null;
            Icon largeIcon = null;
            string programPathname = string.Empty;

            // An alternative image is tried first. If it cannot be loaded, the icon of the
            // alternative program path is used instead.
            if (this.NotExist.Exists("Image"))
            {
                GenericProperty notExistImage = this.NotExist["Image"];
                if (notExistImage != null)
                {
                    programPathname = notExistImage.Val;
                    string pathSubstituted = string.Empty;

                    if (EnvironmentData.GetInstance().FileSystem.SpecialFolder(programPathname, ref pathSubstituted))
                    {
                        // Unlike ProgramImage, the image here is returned at its own size; the
                        // caller resizes it.
                        if (!string.IsNullOrEmpty(pathSubstituted) && File.Exists(pathSubstituted))
                        {
                            FileInfo fi = new FileInfo(pathSubstituted);
                            if (fi.Extension.Equals(".ico", StringComparison.OrdinalIgnoreCase))
                            {
                                Icon userImageIcon;
                                userImageIcon = new Icon(pathSubstituted);
#pragma warning disable SiAUTO600 // Dispose objects before losing scope
                                exeIcon = userImageIcon.ToBitmap();
#pragma warning restore SiAUTO600 // Dispose objects before losing scope
                            }
                            else
                            {
                                exeIcon = System.Drawing.Image.FromFile(pathSubstituted);
                            }
                            return exeIcon;
                        }
                        else
                        {
                            Utilities.Logger.Log(TraceLevel.Error, "NotExistImage:Image missing for " + this.name + " T=" + this.programType);
                        }
                    }
                }
            }

            GenericProperty notExistPath = this.NotExist["Path"];

            if (notExistPath == null)
            {
                Utilities.Logger.Log(TraceLevel.Error, "NotExistImage:Path missing for " + this.name + " T=" + this.programType);
                return exeIcon;
            }

            programPathname = notExistPath.Val;

            if (programPathname == null)
            {
                Utilities.Logger.Log(TraceLevel.Error, "NotExistImage:Path is null for " + this.name + " T=" + this.programType);
                return exeIcon;
            }

            // This follows the same rule as ProgramImage: a 24 pixel request is served from the 32
            // pixel icon and scaled down.
            if (size == SIZE24)
            {
                largeIcon = this.ProgramIcon(programPathname, SIZE32, 0);
                if (largeIcon != null)
                {
                    exeIcon = largeIcon.ToBitmap();
                    if (exeIcon.Height != SIZE24)
                    {
                        exeIcon = new Bitmap(exeIcon, SIZE24, SIZE24);
                    }
                }
            }
            else
            {
                largeIcon = this.ProgramIcon(programPathname, size, 0);
                if (largeIcon != null)
                {
                    exeIcon = largeIcon.ToBitmap();
                }
            }

            return exeIcon;
        }

        /// <summary>
        /// Gets the icon for execution programs and documents.
        /// </summary>
        /// <param name="programPathname">Path or command of the application</param>
        /// <param name="size">Size of the icon</param>
        /// <param name="iconIndex">Index number of the icon which should be retrieved</param>
        /// <returns>Icon object that is associated with the specified status.</returns>
        private Icon ProgramIcon(string programPathname, int size, int iconIndex)
        {
            Icon programIcon = null;
            string programPath = this.ProgramIconPath(programPathname);

            if (string.IsNullOrEmpty(programPath))
            {
                return null;
            }

            Utilities.Logger.Log(TraceLevel.Verbose, StackHandler.GetCaller() + "-ProgramIcon " + programPath + " for " + this.name + " T=" + this.programType);

            FileInfo info = new FileInfo(programPath);
            string ext = info.Extension;
            // A path without an extension is treated as having no icon, so neither the executable
            // branch nor the shell lookup is tried.
            if (string.IsNullOrEmpty(ext))
            {
                return null;
            }

            if (ext.Equals(".exe", StringComparison.OrdinalIgnoreCase))
            {
                // Calling ExtractIconEx with index -1 and no arrays returns how many icons the
                // file holds. If that count is not above iconIndex, the requested icon does not
                // exist and null is returned before any handle is asked for.
                int iconCount = ExtractIconEx(programPath, -1, null, null, 0);
                if (iconCount <= iconIndex)
                {
                    return null;
                }
                IntPtr[] phiconLarge = new IntPtr[1];
                phiconLarge[0] = IntPtr.Zero;
                // Only 16 and 32 are served: 16 fills the small-icon array and 32 the large one,
                // both through phiconLarge. Any other size leaves the handle at zero, so the
                // method returns null.
                switch (size)
                {
                    case SIZE16:
                        ExtractIconEx(programPath, iconIndex, null, phiconLarge, 1);
                        break;
                    case SIZE32:
                        ExtractIconEx(programPath, iconIndex, phiconLarge, null, 1);
                        break;
                }

                if (phiconLarge[0] != IntPtr.Zero)
                {
                    //Shouldn't be dispose as the memory will be freed when closing the application
                    programIcon = Icon.FromHandle(phiconLarge[0]);
                }
            }
            else
            {
                // For anything other than an .exe, the shell's icon for the file type is used. The
                // small icon is always requested, whatever size was asked for.
                programIcon = GetAssociatedIcon(programPath, false);
            }

            return programIcon;
        }

        /// <summary>
        /// Resolves the path
        /// </summary>
        /// <param name="programPathname">Path or command</param>
        /// <returns>Path to execution or document</returns>
        private string ProgramIconPath(string programPathname)
        {
            string programPath = programPathname;
            string progParam;
            string regEntry;

            // Only operator programs get their path resolved here; every other type is used as
            // given. A web address for an operator program shows the browser's icon.
            switch (this.programType)
            {
                case L0ApplicationType.OpCo:
                    if (programPathname.StartsWith(CommonStrings.HttpsUriScheme) || programPathname.StartsWith(CommonStrings.HttpUriScheme))
                    {
                        programPath = EnvironmentData.GetInstance().OperatingSystem.BrowserLocation;
                    }
                    else if (!EnvironmentData.GetInstance().FileSystem.SpecialFolder(programPathname, ref programPath))
                    {
                        if (programPathname.StartsWith(CLIENTTYPE))
                        {
                            programPath = QualaliaProcess.DefaultClients.GetCommandLine(programPathname, out progParam);
                        }
                        else if (File.Exists(programPathname) && !programPathname.StartsWith(UseRegistry))
                        {
                            programPath = programPathname;
                        }
                        else if (string.IsNullOrEmpty(programPathname))
                        {
                            Utilities.Logger.Log(TraceLevel.Info, "ProgramIconPath=*empty*; Name=" + this.Name);
                        }
                        else
                        {
                            regEntry = string.Empty;
                            // Any other text is read as a registry entry, and the message it
                            // returns is logged as a warning.
                            programPath = RegistryData.ReadRegistryEntry(programPathname, out regEntry);

                            Utilities.Logger.Log(TraceLevel.Warning, "ProgramIconPath=" + programPathname + "; Name=" + this.Name + "; Msg=" + regEntry);
                        }
                    }

                    break;
            }
            return programPath;
        }

        /// <summary>
        /// Gets an Icon for the specified stub path.
        /// </summary>
        /// <param name="stubPath">The stub path.</param>
        /// <param name="large">if set to <c>true</c> [large].</param>
        /// <remarks>we don't need disposal - the owner is responsible</remarks>
        /// <returns>Icon definition for a PE module.</returns>
        private static Icon GetAssociatedIcon(string stubPath, bool large)
        {
            SHFILEINFO shinfo = new SHFILEINFO(true);
            int size = Marshal.SizeOf(shinfo);
            SHGFI flags;

            if (large)
            {
                // SHGFI.UseFileAttributes tells the shell to go by the name and the attributes
                // passed, so the file need not exist.
                flags = SHGFI.Icon | SHGFI.UseFileAttributes;
            }
            else
            {
                flags = SHGFI.Icon | SHGFI.SmallIcon | SHGFI.UseFileAttributes;
            }

            QualaliaProgram.SHGetFileInfo(stubPath, 256, out shinfo, (uint)size, flags);

            return Icon.FromHandle(shinfo.IconHandle);
        }

        /// <summary>
        /// Returns if program is INBUILT or NOT
        /// </summary>
        private bool IsInbuilt
        {
            get
            {
                // Inbuilt programs are recognised only by type OpCo together with one of these
                // exact names. They have no icon of their own.
                if (this.ProgramType == L0ApplicationType.OpCo)
                {
                    if (this.Name == @"TopUp" || this.Name == @"CheckBalance" ||
                        this.Name == @"TopUpCard" || this.Name == @"MyAccount" || this.Name == @"DataBundle" || this.Name == @"PrepayHelp")
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        #region Win32 API

        /// <summary>
        /// Retrieves information about a file system object.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern int SHGetFileInfo(string path, int fileAttributes, out SHFILEINFO psfi, uint fileInfo, SHGFI flags);

        #endregion
        #endregion Methods
    }

    #endregion QualaliaProgram

    #region QualaliaProgramChangedEventArgs

    /// <summary>
    /// Represents a program.
    /// </summary>
    public class QualaliaProgramChangedEventArgs : EventArgs
    {
        #region Variables

        /// <summary>The program.</summary>
        private readonly QualaliaProgram program;

        /// <summary>Indicates if add, delete, change</summary>
        private readonly MonitorChangeType change;

        /// <summary>FilePath which was changed</summary>
        private readonly string fullPath;

        #endregion Variables

        #region Properties

        /// <summary>
        /// Indicates if add, delete, change
        /// </summary>
        /// <value>The change.</value>
        public MonitorChangeType Change
        {
            get
            {
                return this.change;
            }
        }

        /// <summary>Gets the program.</summary>
        /// <value>The program.</value>
        public QualaliaProgram Program
        {
            get
            {
                return this.program;
            }
        }

        /// <summary>Gets the full path to this object.</summary>
        /// <value>The full path.</value>
        public string FullPath
        {
            get
            {
                return this.fullPath;
            }
        }

        #endregion Properties

        #region Methods

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the QualaliaProgramChangedEventArgs class.
        /// </summary>
        /// <param name="change">Kind of change</param>
        /// <param name="program">The program value.</param>
        /// <param name="fullPath">Path to program</param>
        public QualaliaProgramChangedEventArgs(MonitorChangeType change, QualaliaProgram program, string fullPath)
        {
            this.change = change;
            this.program = program;
            this.fullPath = fullPath;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// For trace purpose - print this object
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            // The program is dereferenced without a null check, so this requires the event to
            // carry a program.
            return this.change + ": " + this.fullPath + " " + this.program.ToString();
        }

        #endregion Methods

        #endregion Methods
    }

    #endregion QualaliaProgramChangedEventArgs
}
