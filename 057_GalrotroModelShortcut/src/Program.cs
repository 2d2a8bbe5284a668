/*
 * Wraps a QualaliaProgram definition as a launchable toolbar button, mapping its fields onto the
 * button members and keeping only an image override locally. There are two ways to build one.
 * Wrapping an existing definition lets its program type choose a default name, tooltip and image.
 * Building from an executable path checks that the file exists, then fills a new definition,
 * taking the name from the file name and the image from the file's associated icon. Integration
 * options are stored on the definition as separate flags plus a start mode; Options combines them
 * and SetOption writes one back, while Execute hands off to the definition's Start.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Galrotro.Base.Contracts;
using Galrotro.Contracts.Model;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Resources;

namespace Galrotro.Model.Shortcut
{
    /// <summary>
    /// Toolbar entry backed by one QualaliaProgram; most properties read and write that object directly,
    /// so changes persist in the stored definition.
    /// </summary>
    public sealed class Program : IProgram, IPrepayButton
    {
        static readonly Logger logger = Logger.GetLogger(CommonStrings.GuiLoggerName, CommonStrings.GuiLoggerId);

        private readonly QualaliaProgram qualaliaProgram;
        /// <summary>
        /// Local override for every image getter; while null, each getter falls back to the
        /// definition's ProgramImage at its own size.
        /// </summary>
        private Image image;

        public QualaliaProgram.Type ProgramType
        {
            get { return qualaliaProgram.ProgramType; }
        }

        public Guid UniqueId { get; private set; }

        public string Name
        {
            get { return qualaliaProgram.Text; }
            internal set { qualaliaProgram.Text = value; }
        }

        public string Tooltip
        {
            get { return qualaliaProgram.Tooltip; }
            internal set { qualaliaProgram.Tooltip = value; }
        }

        public string Path
        {
            get { return qualaliaProgram.Path; }
            internal set { qualaliaProgram.Path = value; }
        }

        public string Arguments
        {
            get { return qualaliaProgram.Param; }
            internal set { qualaliaProgram.Param = value; }
        }

        public bool ShowAsShortcut
        {
            get { return qualaliaProgram.InToolbar; }
            internal set { qualaliaProgram.InToolbar = value; }
        }

        public Image Thumbnail
        {
            // Thumbnail and Image share the image field, so setting either replaces both; only
            // their fallback sizes differ (16 versus 24).
            get { return image ?? qualaliaProgram.ProgramImage(16); }
            set { image = value; }
        }

        public bool IsOpCo
        {
            get { return qualaliaProgram.IsOPCO; }
        }

        public IntegrationOptions Options
        {
            get
            {
                IntegrationOptions options = IntegrationOptions.Default;

                // Each false case ORs in Default; for example, Minimize true, Reminder false and
                // mode StartOnStartMgr yields Minimize | StartOnStartup.
                options |= qualaliaProgram.Minimize ? IntegrationOptions.Minimize : IntegrationOptions.Default;
                options |= qualaliaProgram.Reminder ? IntegrationOptions.ReminderIfNotRunning : IntegrationOptions.Default;
                options |= qualaliaProgram.Mode == QualaliaProgram.StartModus.StartOnStartMgr ? IntegrationOptions.StartOnStartup : IntegrationOptions.Default;

                return options;
            }
        }

        public bool IsVisible
        {
            // Any start mode other than NotRun counts as visible, including RunByUser.
            get { return (qualaliaProgram.Mode != QualaliaProgram.StartModus.NotRun); }
        }

        public Image GetImage(int size)
        {
            return image ?? qualaliaProgram.ProgramImage(size);
        }

        public Image Image
        {
            get { return image ?? qualaliaProgram.ProgramImage(24); }
            set { image = value; }
        }
        public QualaliaProgram QualaliaProgram { get { return qualaliaProgram; } }

        /// <summary>
        /// Name, parameters and tooltip are passed as null so the full constructor derives them
        /// from the path; it throws the same exceptions.
        /// </summary>
        public Program(string path) : this(path, null, null, null, false)
        {}

        public Program(QualaliaProgram qualaliaProgram)
        {
            this.qualaliaProgram = qualaliaProgram;
            // A fresh id is created per wrapper, so two wrappers of the same definition never
            // share a UniqueId.
            UniqueId = Guid.NewGuid();

            // For SMS, WiFi and VPN the Name and Tooltip setters overwrite the text stored in the
            // definition, while the Image setter only fills the local override.
            switch (qualaliaProgram.ProgramType)
            {
                case QualaliaProgram.Type.SMS:
                    Name = Strings.BtnTextSMS;
                    Tooltip = Strings.BtnToolTipSMS;
                    Image = Images.SMS.ToBitmap();
                    break;
                case QualaliaProgram.Type.WiFi:
                    Name = StringsResolverProxy.GetString(Strings.BtnTextWLAN);
                    Tooltip = StringsResolverProxy.GetString(Strings.BtnToolTipWLAN);
                    Image = Images.WLAN.ToBitmap();
                    break;
                case QualaliaProgram.Type.VPN:
                    Name = Strings.BtnTextVPN;
                    Tooltip = Strings.BtnToolTipVPN;
                    Image = Images.VPN.ToBitmap();
                    break;
                case QualaliaProgram.Type.VOICE:
                    // The stored 24-pixel image is kept when present; otherwise the Call_Mgr icon
                    // is scaled to 24x24, and the name is defaulted only when empty.
                    image = this.qualaliaProgram.ProgramImage(24);

                    if (image == null)
                    {
                        image = new Bitmap(Images.Call_Mgr.ToBitmap(), 24, 24);
                    }

                    if (string.IsNullOrEmpty(Name))
                    {
                        Name = "Voice Client";
                    }
                    break;
                // APN sets nothing, so the image stays null and the getters fall back to
                // ProgramImage.
                case QualaliaProgram.Type.APN:
                    break;
                default:
                    image = this.qualaliaProgram.ProgramImage(24);

                    if (image == null)
                    {
                        image = new Bitmap(Images.NoImage, 24, 24);
                    }
                    break;
            }

            ShowAsShortcutEnabled = true;
        }

        public Program(string path, string name, string parameters, string tooltip, bool showAsShortcut)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            // File.Exists is false for missing files and for directories, so path must name an
            // existing file.
            if (!File.Exists(path))
            {
                throw new ArgumentException("path");
            }

            qualaliaProgram = new QualaliaProgram();
            UniqueId = Guid.NewGuid();

            // Path must be set first because ExtractProgramName reads it; Tooltip follows Name so
            // that it falls back to the resolved name.
            Path = path;
            Name = name ?? ExtractProgramName();
            Tooltip = tooltip ?? Name;
            Arguments = parameters;
            ShowAsShortcut = showAsShortcut;
            // Null when no icon can be extracted, in which case the getters fall back to the new
            // definition's ProgramImage.
            Image = ExtractImageFromFile(Path);

            ShowAsShortcutEnabled = true;
        }

        internal void SetOption(IntegrationOptions option, bool selected)
        {
            switch (option)
            {
                case IntegrationOptions.StartOnStartup:
                    // Clearing this option sets RunByUser rather than NotRun, so the program stays
                    // visible. Option values other than these three are ignored.
                    qualaliaProgram.Mode = selected ? QualaliaProgram.StartModus.StartOnStartMgr : QualaliaProgram.StartModus.RunByUser;
                    break;
                case IntegrationOptions.Minimize:
                    qualaliaProgram.Minimize = selected;
                    break;
                case IntegrationOptions.ReminderIfNotRunning:
                    qualaliaProgram.Reminder = selected;
                    break;
            }
        }

        private string ExtractProgramName()
        {
            try
            {
                string progName = new FileInfo(Path).Name;

                // Keeps only the text before the first dot, so "my.tool.exe" gives "my"; a name
                // without a dot is returned whole.
                if (progName.Contains("."))
                {
                    progName = progName.Split(new[] { '.' })[0];
                }

                return progName;
            }
            catch (Exception exc)
            {
                // On failure the name becomes empty, so Tooltip also falls back to empty and
                // HasToolTip is false.
                logger.Log(TraceLevel.Error, exc);

                return string.Empty;
            }
        }

        private Image ExtractImageFromFile(string path)
        {
            if (path != null)
            {
                try
                {
                    var icon = Icon.ExtractAssociatedIcon(path);

                    if (icon != null)
                    {
                        return icon.ToBitmap();
                    }
                }
                catch (Exception exc)
                {
                    // Extraction errors are logged and swallowed; the method then returns null.
                    logger.Log(TraceLevel.Error, exc);
                }
            }

            return null;
        }

        public string ProgramName
        {
            // Reads the definition's Name field, which is separate from the Text shown as Name.
            get { return qualaliaProgram.Name; }
        }

        public bool ShowAsShortcutEnabled { get; set; }

        public bool HasToolTip
        {
            get { return !string.IsNullOrEmpty(Tooltip); }
        }

        public void Execute()
        {
            // Start receives null, so Arguments is not passed here.
            qualaliaProgram.Start(null);
        }

        public override string ToString()
        {
            // Name is printed as the displayed text and ProgramName joined by '|'.
            return string.Format("Name={0}|{1};Type={2};IsOpCo={3};Path={4};Arguments={5};Visible={6};Shortcut={7}|Enabled={8};Options={9}", Name, ProgramName, ProgramType, IsOpCo, Path, Arguments, IsVisible,
                                 ShowAsShortcut, ShowAsShortcutEnabled, Options);
        }
    }
}
