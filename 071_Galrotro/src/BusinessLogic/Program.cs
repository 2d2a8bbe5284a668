namespace Galrotro.BusinessLogic
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;

    using Galrotro.Base.Contracts;
    using Galrotro.Common;
    using Galrotro.Core.Contracts;
    using Galrotro.LogEngine;
    using Galrotro.Platform;
    using Galrotro.Resources;

    /// <summary>
    /// Represents an application from a Galrotro OpCo.
    /// </summary>
    internal sealed class Program : IProgramEx
    {
        /// <summary>
        /// Logger for this class.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MisaliaApps);
        /// <summary>
        /// The QUALALIA program.
        /// </summary>
        private readonly QualaliaProgram qualaliaProgram;

        /// <summary>
        /// The image for this program.
        /// </summary>
        private Image image;
        /// <summary>
        /// The low resolution image for this program.
        /// </summary>
        private Image lowResolutionImage;
        /// <summary>
        /// The high resolution image for this program.
        /// </summary>
        private Image highResolutionImage;

        /// <summary>
        /// Gets the OS where the program is to be created.
        /// </summary>
        /// <value>The create in.</value>
        public L0Destination CreateIn => this.qualaliaProgram.CreateIn;

        /// <summary>
        /// Gets the QUALALIA Program.
        /// </summary>
        /// <value>The qualalia program.</value>
        public QualaliaProgram QualaliaProgram => this.qualaliaProgram;

        /// <summary>
        /// Gets the type of the program.
        /// </summary>
        /// <value>The type of the program.</value>
        public L0ApplicationType ProgramType => this.qualaliaProgram.ProgramType;

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            // Each program type takes its display name from a different source; only the VPN,
            // Special and default branches can return text the OpCo configured.
            get
            {
                // SMS and VPN fall back to raw resource strings, while WLAN and the default branch
                // go through the string resolver.
                switch (this.qualaliaProgram.ProgramType)
                {
                    case Galrotro.Base.Contracts.L0ApplicationType.SMS:
                        return Galrotro.Resources.Strings.BtnTextSMS;
                    case Galrotro.Base.Contracts.L0ApplicationType.WLAN:
                        return Galrotro.Resources.StringsResolverProxy.GetString(Galrotro.Resources.Strings.BtnTextWLAN);
                    case Galrotro.Base.Contracts.L0ApplicationType.VPN:
                        // A VPN entry keeps its configured text when it has one and shows the
                        // built-in VPN label only when that text is null or empty.
                        return string.IsNullOrEmpty(this.qualaliaProgram.Text) ? Galrotro.Resources.Strings.BtnTextVPN : this.qualaliaProgram.Text;
                    case Galrotro.Base.Contracts.L0ApplicationType.Special:
                        return this.SpecialProgramsName();
                    default:
                        // For other types the stored text is treated as a key for the resolver
                        // rather than shown as it is.
                        return Galrotro.Resources.StringsResolverProxy.GetString(this.qualaliaProgram.Text);
                }
            }

            // The setter writes the raw text back, so for default types the getter resolves the
            // assigned value rather than returning it unchanged.
            set => this.qualaliaProgram.Text = value;
        }

        /// <summary>
        /// Gets the internal name of the program as defined be the OpCo.
        /// </summary>
        public string ProgramName => this.qualaliaProgram.Name;

        /// <summary>
        /// Gets or sets the title of the tooltip to show.
        /// </summary>
        public string TooltipTitle { get; set; }

        /// <summary>
        /// Gets or sets the tooltip.
        /// </summary>
        /// <value>The tooltip.</value>
        public string Tooltip
        {
            // SMS is checked before the switch and always gets the built-in tooltip, whatever
            // tooltip is stored.
            get
            {
                var programType = this.qualaliaProgram.ProgramType;
                if (programType != Galrotro.Base.Contracts.L0ApplicationType.SMS)
                {
                    switch (programType)
                    {
                        case Galrotro.Base.Contracts.L0ApplicationType.WLAN:
                            return Galrotro.Resources.StringsResolverProxy.GetString(Galrotro.Resources.Strings.BtnToolTipWLAN);
                        case Galrotro.Base.Contracts.L0ApplicationType.VPN:
                            // A VPN tooltip configured by the OpCo wins over the built-in VPN
                            // tooltip.
                            if (!string.IsNullOrEmpty(this.qualaliaProgram.Tooltip))
                            {
                                return this.qualaliaProgram.Tooltip;
                            }

                            return Galrotro.Resources.Strings.BtnToolTipVPN;
                        default:
                            // For other types the stored tooltip is passed through the resolver,
                            // as the default branch of the name does.
                            return Galrotro.Resources.StringsResolverProxy.GetString(this.qualaliaProgram.Tooltip);
                    }
                }

                return Galrotro.Resources.Strings.BtnToolTipSMS;
            }

            set => this.qualaliaProgram.Tooltip = value;
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Program" /> has a tooltip.
        /// </summary>
        /// <value><c>true</c> if this instance has tooltip; otherwise, <c>false</c>.</value>
        public bool HasToolTip => !string.IsNullOrEmpty(this.Tooltip);

        /// <summary>
        /// Gets or sets the path to the program to start.
        /// </summary>
        /// <value>The path.</value>
        public string Path
        {
            get => this.qualaliaProgram.Path;
            set => this.qualaliaProgram.Path = value;
        }

        /// <summary>
        /// Gets or sets the arguments which are handed over to the program.
        /// </summary>
        /// <value>The arguments.</value>
        public string Arguments
        {
            get => this.qualaliaProgram.Param;
            set => this.qualaliaProgram.Param = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [add short cut].
        /// </summary>
        /// <value><c>true</c> if [add short cut]; otherwise, <c>false</c>.</value>
        public bool ShowAsShortcut
        {
            get => (this.qualaliaProgram.CreateIn & L0Destination.ShowAsShortcut) != 0;
            // Any assignment, including false, marks the shortcut as configured, so an explicit
            // "no shortcut" can be told apart from a value that was never set.
            set
            {
                if ((this.qualaliaProgram.CreateIn & L0Destination.ShortcutConfigured) == 0)
                {
                    this.qualaliaProgram.CreateIn = this.qualaliaProgram.CreateIn | L0Destination.ShortcutConfigured;
                }

                if (value)
                {
                    this.qualaliaProgram.CreateIn = this.qualaliaProgram.CreateIn | L0Destination.ShowAsShortcut;
                    return;
                }

                // Clearing clears only the show bit; the configured bit set above stays on.
                this.qualaliaProgram.CreateIn = this.qualaliaProgram.CreateIn & ~L0Destination.ShowAsShortcut;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the flag show as shortcut is anabled or not.
        /// </summary>
        /// <value><c>true</c> if [add short cut enabled]; otherwise, <c>false</c>.</value>
        public bool ShowAsShortcutEnabled { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is shortcut visible.
        /// </summary>
        /// <value><c>true</c> if this instance is shortcut visible; otherwise, <c>false</c>.</value>
        public bool IsShortcutVisible => this.IsVisible && this.ShowAsShortcut;

        /// <summary>
        /// Gets or sets the image which should be shown in the selection page(24x24).
        /// When not set explicitly, the image is taken from the program data.
        /// </summary>
        public Image Image
        {
            // An explicitly set or constructor-built image wins; otherwise the 24-pixel image is
            // taken from the program data on each read.
            get => this.image ?? this.qualaliaProgram.ProgramImage(24);

            set => this.image = value;
        }

        /// <summary>
        /// Gets or sets the image on low resolution (16x16). Usage: Start page.
        /// </summary>
        /// <value>The image.</value>
        public Image LowResolutionImage
        {
            // If no 16-pixel image was set, the general image is returned before the program data
            // is asked, so the result may be larger than 16 pixels.
            get => this.lowResolutionImage ?? this.image ?? this.qualaliaProgram.ProgramImage(16);

            set => this.lowResolutionImage = value;
        }

        /// <summary>
        /// Gets or sets the image on high resolution (48x48). Usage: Desktop.
        /// </summary>
        /// <value>The image.</value>
        public Image HighResolutionImage
        {
            // The same order applies as for the low-resolution image, so the general image can
            // stand in for the 48-pixel one.
            get => this.highResolutionImage ?? this.image ?? this.qualaliaProgram.ProgramImage(48);

            set => this.highResolutionImage = value;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is an op co.
        /// </summary>
        /// <value><c>true</c> if this instance is op co; otherwise, <c>false</c>.</value>
        public bool IsOpCo => this.qualaliaProgram.ProgramType != Galrotro.Base.Contracts.L0ApplicationType.MBB;

        /// <summary>
        /// Gets or sets the options for integrating applications to the MBB.
        /// </summary>
        /// <value>The options.</value>
        public IntegrationOptions Options
        {
            // The flags are rebuilt from three separate program settings on every read. For
            // example, Minimize set, reminder Active and mode MBBManual give Minimize | Restore
            // without Autostart.
            get
            {
                var options = IntegrationOptions.None;
                options |= this.qualaliaProgram.Minimize ? IntegrationOptions.Minimize : IntegrationOptions.None;
                options |= this.qualaliaProgram.ConnectivityReminder == L0Reminder.Active ? IntegrationOptions.Restore : IntegrationOptions.None;
                options |= this.qualaliaProgram.Mode == L0StartModus.MBBModus ? IntegrationOptions.Autostart : IntegrationOptions.None;
                return options;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is visible.
        /// </summary>
        /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
        public bool IsVisible => this.qualaliaProgram.Mode != L0StartModus.Regular;

        /// <summary>
        /// Gets a value indicating whether this instance uses USSD.
        /// </summary>
        /// <value><c>true</c> if this instance uses USSD; otherwise, <c>false</c>.</value>
        public bool UsesUssd { get; private set; }

        /// <summary>
        /// Gets the unique internal id.
        /// </summary>
        /// <value>
        /// The unique identifier.
        /// </value>
        public Guid UniqueId => this.qualaliaProgram.UniqueId;

        /// <summary>
        /// Initializes a new instance of the <see cref="Program" /> class.
        /// </summary>
        /// <param name="path">The path.</param>
        public Program(string path)
            : this(path, null, null, null, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Program" /> class from OpCo data.
        /// </summary>
        /// <param name="qualaliaProgram">The QUALALIA program.</param>
        public Program(QualaliaProgram qualaliaProgram)
        {
            // This is cleared before the type switch because only some Special programs set it in
            // HandleSpecialPrograms.
            this.UsesUssd = false;
            // The program data must be stored before the switch, because the image setters and
            // GetImage read from it.
            this.qualaliaProgram = qualaliaProgram;

            switch (qualaliaProgram.ProgramType)
            {
                case Galrotro.Base.Contracts.L0ApplicationType.SMS:
                    this.Image = Galrotro.Resources.Images.SMS.ToBitmap();
                    this.LowResolutionImage = new Icon(Galrotro.Resources.Images.SMS, 16, 16).ToBitmap();
                    this.HighResolutionImage = new Icon(Galrotro.Resources.Images.SMS, 48, 48).ToBitmap();
                    break;
                case Galrotro.Base.Contracts.L0ApplicationType.WLAN:
                    this.Image = Galrotro.Resources.Images.WLAN.ToBitmap();
                    this.LowResolutionImage = new Icon(Galrotro.Resources.Images.WLAN, 16, 16).ToBitmap();
                    this.HighResolutionImage = new Icon(Galrotro.Resources.Images.WLAN, 48, 48).ToBitmap();
                    break;
                case Galrotro.Base.Contracts.L0ApplicationType.VPN:
                    this.Image = Galrotro.Resources.Images.VPN.ToBitmap();
                    this.LowResolutionImage = new Icon(Galrotro.Resources.Images.VPN, 16, 16).ToBitmap();
                    this.HighResolutionImage = new Icon(Galrotro.Resources.Images.VPN, 48, 48).ToBitmap();
                    break;
                case Galrotro.Base.Contracts.L0ApplicationType.Special:
                    // Special programs pick their tooltip title and images by internal name.
                    this.HandleSpecialPrograms();
                    break;
                default:
                    // This writes the backing field directly, so the 24-pixel image is held
                    // explicitly and wins over program data in later reads.
                    this.image = this.qualaliaProgram.ProgramImage(24) ?? new Bitmap(Resources.Images.NoImage, 24, 24);
                    this.LowResolutionImage = this.qualaliaProgram.ProgramImage(24) ?? new Bitmap(Resources.Images.NoImage, 16, 16);
                    this.HighResolutionImage = this.qualaliaProgram.ProgramImage(24) ?? new Bitmap(Resources.Images.NoImage, 48, 48);
                    break;
            }

            // This is set last so it applies to every program type, including the special ones.
            this.ShowAsShortcutEnabled = true;
        }

        /// <summary>
        /// Gets the image with the specified size. If none found, will try to take it from the program data.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <returns>Returns an image of the given size or null.</returns>
        public Image GetImage(int size)
        {
            // The cached image is returned only when its height matches the requested size
            // exactly.
            if (this.image != null)
            {
                if (this.image.Height == size)
                {
                    return this.image;
                }
            }

            // Program data is preferred for other sizes. If it has none, the cached image is
            // returned even though its size differs, and null is returned only when both are
            // missing.
            return this.qualaliaProgram.ProgramImage(size) ?? this.image;
        }

        /// <summary>
        /// Sets the specified option.
        /// </summary>
        /// <param name="option">The option.</param>
        /// <param name="selected">if set to <c>true</c> [set the option to true].</param>
        internal void SetOption(IntegrationOptions option, bool selected)
        {
            // Only the three integration options are handled; any other value, including None,
            // changes nothing.
            switch (option)
            {
                case IntegrationOptions.Autostart:
                    {
                        // Turning autostart off selects MBBManual rather than Regular, so the
                        // program stays visible.
                        this.qualaliaProgram.Mode = selected ? L0StartModus.MBBModus : L0StartModus.MBBManual;
                        break;
                    }

                case IntegrationOptions.Minimize:
                    {
                        this.qualaliaProgram.Minimize = selected;
                        break;
                    }

                case IntegrationOptions.Restore:
                    {
                        this.qualaliaProgram.ConnectivityReminder = selected ? L0Reminder.Active : L0Reminder.Inactive;
                        break;
                    }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Program" /> class.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="name">The name.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="tooltip">The tooltip.</param>
        /// <param name="showAsShortcut">if set to <c>true</c> [add short cut].</param>
        /// <exception cref="System.ArgumentNullException">Path.</exception>
        /// <exception cref="System.ArgumentException">The file does not exist.</exception>
        private Program(string path, string name, string parameters, string tooltip, bool showAsShortcut)
        {
            // The path is required and must name an existing file; the program data is created
            // only after both checks pass.
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            if (!File.Exists(path))
            {
                throw new ArgumentException("path");
            }

            // The program data must exist before Path is set, because Path and the later
            // properties write through to it.
            this.qualaliaProgram = new QualaliaProgram();
            this.Path = path;

            // The name must be set before the tooltip, because a missing tooltip defaults to the
            // name.
            this.Name = name ?? this.ExtractProgramName();

            this.Tooltip = tooltip ?? this.Name;

            this.Arguments = parameters;

            // Setting this, even to false, also marks the shortcut as configured.
            this.ShowAsShortcut = showAsShortcut;
            // This runs after Path is assigned. If no icon can be read, the images stay null and
            // the getters fall back to program data.
            this.ExtractImageFromFile(this.Path);
            this.ShowAsShortcutEnabled = true;
        }

        /// <summary>
        /// Extracts the program name.
        /// </summary>
        /// <returns>The program name.</returns>
        private string ExtractProgramName()
        {
            try
            {
                var fileInfo = new FileInfo(this.Path);
                string result = fileInfo.Name;
                // Everything from the first dot on is dropped. For example, "setup.v2.exe" becomes
                // "setup", not "setup.v2".
                if (result.Contains("."))
                {
                    result = result.Split('.')[0];
                }

                return result;
            }
            catch (Exception e)
            {
                // Errors reading the file info are logged, and an empty name is returned instead
                // of an exception.
                logger.Log(TraceLevel.Error, e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Extracts the image from file.
        /// </summary>
        /// <param name="path">The path.</param>
        private void ExtractImageFromFile(string path)
        {
            if (path != null)
            {
                try
                {
                    Icon icon = Icon.ExtractAssociatedIcon(path);

                    if (icon == null)
                    {
                        return;
                    }

                    // The general image is 32 pixels here, unlike the 24 pixels that the image
                    // property documents.
                    this.image = new Icon(icon, 32, 32).ToBitmap();
                    this.lowResolutionImage = new Icon(icon, 16, 16).ToBitmap();
                    this.highResolutionImage = new Icon(icon, 48, 48).ToBitmap();
                }
                catch (Exception e)
                {
                    // Icon failures are logged and swallowed, so construction still succeeds.
                    logger.Log(TraceLevel.Error, e);
                }
            }
        }

        /// <summary>
        /// Gets the display name of a special program, falling back to a default text when none is configured.
        /// </summary>
        /// <returns>Correct program name string.</returns>
        private string SpecialProgramsName()
        {
            // A name configured by the OpCo always wins; each known special program has its own
            // built-in fallback text.
            switch (this.qualaliaProgram.Name) 
            {
                case "MyAccount":
                    return !string.IsNullOrEmpty(this.qualaliaProgram.Text) ? this.qualaliaProgram.Text : Galrotro.Resources.Strings.StrManage;
                case "CheckBalance":
                    return !string.IsNullOrEmpty(this.qualaliaProgram.Text) ? this.qualaliaProgram.Text : Galrotro.Resources.Strings.StrCheckBalance;
                case "TopUp":
                    return !string.IsNullOrEmpty(this.qualaliaProgram.Text) ? this.qualaliaProgram.Text : Galrotro.Resources.Strings.StrVoucherText;
                case "TopUpCard":
                    return !string.IsNullOrEmpty(this.qualaliaProgram.Text) ? this.qualaliaProgram.Text : Galrotro.Resources.Strings.StrCreditOrDebit;
                case "DataBundle":
                    return !string.IsNullOrEmpty(this.qualaliaProgram.Text) ? this.qualaliaProgram.Text : Galrotro.Resources.Strings.StrCreditOrDebit;
                case "PrepayHelp":
                    return !string.IsNullOrEmpty(this.qualaliaProgram.Text) ? this.qualaliaProgram.Text : Galrotro.Resources.Strings.StrCreditOrDebit;
            }
            // Unknown special programs resolve their text through the string resolver, like
            // default programs.
            return Galrotro.Resources.StringsResolverProxy.GetString(this.qualaliaProgram.Text);
        }

        /// <summary>
        /// Sets the tooltip title, images and USSD usage of a special program.
        /// </summary>
        private void HandleSpecialPrograms()
        {
            // This is called from the constructor before any image is assigned, so it returns the
            // 32-pixel image from the program data, or null.
            Image img = this.GetImage(32);
            
            switch (this.qualaliaProgram.Name)
            {
                case "MyAccount":
                    // Name here runs SpecialProgramsName, so the title fallback applies only when
                    // that returns null or empty.
                    TooltipTitle = !string.IsNullOrEmpty(Name) ? Name : Strings.StrMyAccountManage;
                    Image = img ?? Resources.Images.Manage_32x32;
                    LowResolutionImage = Resources.Images.manage_account_16x16;
                    break;
                case "CheckBalance":
                    TooltipTitle = !string.IsNullOrEmpty(Name) ? Name : Strings.StrMyAccountBalance;
                    Image = img ?? Resources.Images.CheckBalance_32x32;
                    LowResolutionImage = Resources.Images.balance_check_16x16;
                    // USSD use is recorded only for CheckBalance, TopUp and DataBundle; other
                    // special programs keep the false value set in the constructor.
                    this.UsesUssd = this.qualaliaProgram.Channel == ChannelType.USSD;
                    break;
                case "TopUp":
                    TooltipTitle = !string.IsNullOrEmpty(Name) ? Name : Strings.StrMyAccountVoucher;
                    Image = img ?? Resources.Images.Voucher_32x32;
                    // Only TopUp keeps an existing low-resolution image, which can come from
                    // program data through the getter's fallback.
                    LowResolutionImage = LowResolutionImage ?? Resources.Images.voucher_topup_16x16;
                    this.UsesUssd = this.qualaliaProgram.Channel == ChannelType.USSD;
                    break;
                case "TopUpCard":
                    TooltipTitle = !string.IsNullOrEmpty(Name) ? Name : Strings.StrMyAccountCard;
                    Image = img ?? Resources.Images.Credit_Card_32x32;
                    LowResolutionImage = Resources.Images.card_16x16;
                    break;
                case "DataBundle":
                    TooltipTitle = !string.IsNullOrEmpty(Name) ? Name : Strings.StrMyAccountCard;
                    Image = img ?? Resources.Images.Data_addon_32x32;
                    LowResolutionImage = Resources.Images.data_addon_16x16;
                    this.UsesUssd = this.qualaliaProgram.Channel == ChannelType.USSD;
                    break;
                case "PrepayHelp":
                    TooltipTitle = !string.IsNullOrEmpty(Name) ? Name : Strings.StrMyAccountCard;
                    Image = img ?? Resources.Images.Prepay_Help_32x32;
                    LowResolutionImage = Resources.Images.Prepay_Help_16x16;
                    break;
                default:
                    TooltipTitle = !string.IsNullOrEmpty(Name) ? Name : string.Empty;
                    // Unknown special programs get the placeholder image at every size when the
                    // program data has none.
                    Image = GetImage(32) ?? Resources.Images.NoImage;
                    LowResolutionImage = GetImage(16) ?? Resources.Images.NoImage;
                    HighResolutionImage = GetImage(48) ?? Resources.Images.NoImage;
                    break;
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Equality depends only on the unique id, so two instances built from the same program
            // data are equal even if their names or paths differ.
            if (!(obj is Program program))
            {
                return false;
            }

            return this.qualaliaProgram.UniqueId.Equals(program.qualaliaProgram.UniqueId);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // The hash uses the same id as Equals, keeping the two consistent in hashed
            // collections.
            return this.qualaliaProgram.UniqueId.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="string" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="string" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return $"Name={this.Name}|{this.ProgramName};Type={this.ProgramType};IsOpCo={this.IsOpCo.ToString()};Path={this.Path};"
                + $"Arguments={this.Arguments};Visible={this.IsVisible.ToString()};Shortcut={this.ShowAsShortcut.ToString()}|Enabled={this.ShowAsShortcutEnabled.ToString()};Options={this.Options}";
        }
    }
}
