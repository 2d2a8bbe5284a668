namespace Galrotro.BusinessLogic
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    using Core.Contracts;
    using DataAccessor;
    using LogEngine;
    using Platform;
    using Resources;

    using Galrotro.Base.Contracts;

    /// <summary>
    /// Class representing a Virtual Mobile Center renamed to Program
    /// It supports all configuration options available for QUALALIA entries
    /// and adds images.
    /// </summary>
    internal sealed class Program : IProgramEx, IDisposable
    {
        /// <summary>
        /// The logger used in this class.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BusinessLogic);

        /// <summary>
        /// The wrapped Virtual Mobile Center.
        /// </summary>
        private readonly QualaliaProgram qualaliaProgram;

        /// <summary>
        /// The icon for this program.
        /// </summary>
        private Image image;

        /// <summary>
        /// The image with low resolution.
        /// </summary>
        private Image lowResolutionImage;

        /// <summary>
        /// The image with high resolution.
        /// </summary>
        private Image highResolutionImage;

        /// <summary>
        /// Whether this instance has been disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Gets the location where the program is shown.
        /// </summary>
        public L0Destination CreateIn
        {
            get
            {
                return qualaliaProgram.CreateIn;
            }
        }

        /// <summary>
        /// Gets the internal QualaliaProgram data structure.
        /// </summary>
        public QualaliaProgram QualaliaProgram
        {
            get
            {
                return qualaliaProgram;
            }
        }

        /// <summary>
        /// Gets the type of this program.
        /// </summary>
        public L0ApplicationType ProgramType
        {
            get
            {
                return qualaliaProgram.ProgramType;
            }
        }

        /// <summary>
        /// Gets or sets the name of the program.
        /// </summary>
        public string Name
        {
            get
            {
                // Stays null only when the case chosen below yields null; each branch supplies its
                // own fallback.
                var name = null as string;
                switch (qualaliaProgram.ProgramType)
                {
                    case L0ApplicationType.SMSApplication:
                        name = Strings.BtnTextSMS;
                        break;
                    case L0ApplicationType.VPNApplication:
                        // The getter writes the current localized VPN label back into the wrapped
                        // entry on every read, so reading Name has a side effect.
                        qualaliaProgram.StringsBtnTextVPN = Strings.BtnTextVPN;
                        // A user-set VPN label wins; the localized default is used only when the
                        // stored text is null or empty.
                        if (!string.IsNullOrEmpty(qualaliaProgram.Text))
                        {
                            name = qualaliaProgram.Text;
                        }
                        else
                        {
                            name = qualaliaProgram.StringsBtnTextVPN;
                        }

                        break;
                    case L0ApplicationType.OpCoProgram:
                        name = SpecialProgramsName();
                        break;
                    default:
                        // Stored text is treated as a resource key and resolved here, so setting
                        // Name stores the raw value while reading it returns the resolved one.
                        name = StringsResolverProxy.GetString(qualaliaProgram.Text);
                        break;
                }
                return name;
            }
            set
            {
                // Writes the raw text for every type, but SMS entries ignore it on read and always
                // show the localized SMS label.
                qualaliaProgram.Text = value;
            }
        }

        /// <summary>
        /// Gets the original program by name.
        /// </summary>
        public string ProgramName { get { return qualaliaProgram.Name; } }

        /// <summary>
        /// Gets or sets the title for the tooltip
        /// </summary>
        public string TooltipTitle { get; set; }

        /// <summary>
        /// Gets or sets the tooltip text.
        /// </summary>
        public string Tooltip
        {
            get { 
                switch (qualaliaProgram.ProgramType)
                {
                    case L0ApplicationType.SMSApplication:
                        return Strings.BtnToolTipSMS;
                    case L0ApplicationType.VPNApplication:
                        // A custom VPN tooltip wins over the localized default only when it is
                        // non-empty.
                        if (!string.IsNullOrEmpty(qualaliaProgram.Tooltip))
                        {
                            return qualaliaProgram.Tooltip;
                        }
                        return Strings.BtnToolTipVPN;
                    default:
                        // Resolves the stored tooltip as a resource key, the same way the default
                        // Name branch does.
                        return StringsResolverProxy.GetString(qualaliaProgram.Tooltip);
                }
             }
            set { qualaliaProgram.Tooltip = value; }
        }

        /// <summary>
        /// Gets whether this program should show its tooltip.
        /// </summary>
        public Boolean HasToolTip
        {
            // Goes through the Tooltip getter, so it follows the per-type fallbacks rather than
            // the raw stored value.
            get { return !String.IsNullOrEmpty(Tooltip); }
        }

        /// <summary>
        /// Gets or sets the executable's path.
        /// </summary>
        public String Path
        {
            get { return qualaliaProgram.Path; }
            set { qualaliaProgram.Path = value; }
        }

        /// <summary>
        /// Gets or sets the command line-arguments.
        /// </summary>
        public String Arguments
        {
            get { return qualaliaProgram.Param; }
            set { qualaliaProgram.Param = value; }
        }

        /// <summary>
        /// Gets or sets whether it apperas as shortcut
        /// indicated by <see cref="L0Destination.Shortcut"/>
        /// </summary>
        public Boolean ShowAsShortcut
        {
            get
            {
                // True when the Shortcut bit is set, whatever other destination bits are present.
                return !((qualaliaProgram.CreateIn & L0Destination.Shortcut) == 0);
            }
            set
            {
                // Adding or removing the shortcut always sets SupportsShortcut as well, so an
                // entry the user has toggled once stays marked as arrangeable.
                if ((qualaliaProgram.CreateIn & L0Destination.SupportsShortcut) == 0)
                {
                    qualaliaProgram.CreateIn |= L0Destination.SupportsShortcut;
                }
                if (value)
                {
                    qualaliaProgram.CreateIn |= L0Destination.Shortcut;
                }
                else
                {
                    // Clears only the Shortcut bit; SupportsShortcut and any other destination
                    // bits stay as they were.
                    qualaliaProgram.CreateIn &= ~L0Destination.Shortcut;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the program can be shown or hidden by the user.
        /// </summary>
        public Boolean ShowAsShortcutEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Gets whether this program will appear as a Shortcut in the profile.
        /// </summary>
        public Boolean IsShortcutVisible
        {
            get
            {
                // Hidden entries never count as visible shortcuts, even when the Shortcut bit is
                // set.
                return IsVisible && ShowAsShortcut;
            }
        }

        /// <summary>
        /// Gets or sets the icon (image with low resolution).
        /// </summary>
        public Image Image
        {
            get
            {
                // Falls back to the stored 24-pixel picture only while no explicit image has been
                // assigned.
                return image ?? qualaliaProgram.ProgramImage(24);
            }
            set
            {
                image = value;
            }
        }

        /// <summary>
        /// Gets or sets the icon with low resolution (must explicitly set both).
        /// </summary>
        public Image LowResolutionImage
        {
            get
            {                
               // Falls back to the general image before the stored 16-pixel picture, so assigning
               // only Image also changes what this returns.
               return lowResolutionImage ?? image ?? qualaliaProgram.ProgramImage(16);
            }
            set
            {
                lowResolutionImage = value;
            }
        }

        /// <summary>
        /// Gets or sets the icon with high resolution (must explicitly set both).
        /// </summary>
        public Image HighResolutionImage
        {
            get
            {                
                // Same fallback order as the low-resolution icon, ending with the stored 48-pixel
                // picture.
                return highResolutionImage ?? image ?? qualaliaProgram.ProgramImage(48);
            }
            set
            {
                highResolutionImage = value;
            }
        }

        /// <summary>
        /// Gets whether this is an Operator program.
        /// </summary>
        public Boolean IsOpCo
        {
            get
            {
                // Every type other than ExternalProgram counts as an operator entry, including SMS
                // and VPN.
                return !(qualaliaProgram.ProgramType == L0ApplicationType.ExternalProgram);
            }
        }

        /// <summary>
        /// Gets the options of this program.
        /// </summary>
        public IntegrationOptions Options
        {
            get
            {
                // Builds the flag set from three independent stored settings; any combination,
                // including none, can come back.
                var result = (IntegrationOptions)0;
                result |= qualaliaProgram.Minimize ? IntegrationOptions.Minimize : 0;
                result |= qualaliaProgram.ConnectivityReminder == L0Reminder.ConnectivityReminderForBackApps
                             ? IntegrationOptions.CheckConnected
                             : 0;
                // Locked maps to exactly one start mode, so any other visible mode reads as not
                // locked.
                result |= qualaliaProgram.Mode == L0StartModus.ProfileSupplementVisibleLocked
                            ? IntegrationOptions.Locked
                            : 0;
                return result;
            }
        }

        public Boolean IsVisible
        {
            get
            {
                // Only the NotVisible start mode hides an entry; every other mode counts as
                // visible.
                return !(qualaliaProgram.Mode == L0StartModus.NotVisible);
            }
        }

        /// <summary>
        /// Gets wheter this program uses Ussd
        /// </summary>
        public Boolean UsesUssd
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the unique identifier.
        /// </summary>
        public Guid UniqueId
        {
            get
            {
                return qualaliaProgram.UniqueId;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Program"/> class from its path.
        /// </summary>
        /// <param name="path">The executable's path.</param>
        public Program(String path)
            : this(path, null, null, null, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Program"/> class
        /// from a qualalia program from GSM
        /// </summary>
        /// <param name="qualaliaProgram">The qualalia API object.</param>
        public Program(QualaliaProgram qualaliaProgram)
        {
            // Stays false unless HandleSpecialPrograms finds a balance, top-up or data-bundle
            // entry whose channel is USSD.
            this.UsesUssd = false;
            this.qualaliaProgram = qualaliaProgram;

            if (qualaliaProgram.ProgramType == L0ApplicationType.SMSApplication)
            {
                // SMS and VPN take built-in icons at all three sizes, so stored pictures are never
                // used for them.
                Image = Images.SMS.ToBitmap();
                LowResolutionImage = GetBitMapFromImages(Images.SMS, 16, 16);
                HighResolutionImage = GetBitMapFromImages(Images.SMS, 48, 48);
            }
            else if (qualaliaProgram.ProgramType == L0ApplicationType.VPNApplication)
            {
                Image = Images.VPN.ToBitmap();
                LowResolutionImage = GetBitMapFromImages(Images.VPN, 16, 16);
                HighResolutionImage = GetBitMapFromImages(Images.VPN, 48, 48);
            }
            else if (qualaliaProgram.ProgramType == L0ApplicationType.OpCoProgram)
            {
                // Operator entries get their icons, tooltip title and USSD flag from their stored
                // name.
                HandleSpecialPrograms();
            }
            else
            {
                // All three sizes ask the store for a 24-pixel picture and use the NoImage
                // resource only when that comes back null.
                this.image = this.qualaliaProgram.ProgramImage(24) ?? new Bitmap(Images.NoImage, 24, 24);
                this.LowResolutionImage = this.qualaliaProgram.ProgramImage(24) ?? new Bitmap(Images.NoImage, 16, 16);
                this.HighResolutionImage = this.qualaliaProgram.ProgramImage(24) ?? new Bitmap(Images.NoImage, 48, 48);
            }
            // Every instance built here can be shown or hidden by the user.
            ShowAsShortcutEnabled = true;
        }

        private Image GetBitMapFromImages(Icon fromImages, int width, int height)
        {
            // The resized icon is disposed once it has been converted; the bitmap returned is a
            // separate object that the caller keeps.
            using(var icon = new Icon(fromImages, width, height))
            {
                return icon.ToBitmap();
            }

        }

        public Image GetImage(int size)
        {           

            // The cached image is used only when its height matches exactly; otherwise the store
            // is asked for the size.
            if (image != null && image.Height == size)
            {
                return image;
            }

            // Returns the cached image at whatever size it has when the store has no picture of
            // the requested size.
            return qualaliaProgram.ProgramImage(size) ?? image;
        }

        internal void SetOption(IntegrationOptions option, Boolean selected)
        {
            switch (option)
            {
                case IntegrationOptions.Locked:
                    {
                        // Clearing Locked does not restore the earlier mode; it always sets
                        // BackgroundProcess.
                        this.qualaliaProgram.Mode = selected ? L0StartModus.ProfileSupplementVisibleLocked : L0StartModus.BackgroundProcess;
                        break;
                    }
                case IntegrationOptions.Minimize:
                    {
                        this.qualaliaProgram.Minimize = selected;
                        break;
                    }
                case IntegrationOptions.CheckConnected:
                    {
                        // Clearing the check sets NoReminder, whatever reminder was stored before.
                        this.qualaliaProgram.ConnectivityReminder = selected ? L0Reminder.ConnectivityReminderForBackApps : L0Reminder.NoReminder;
                        break;
                    }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Program"/> class
        /// by its attributes.
        /// </summary>
        /// <param name="path">The executable's path.</param>
        /// <param name="name">The name.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="tooltip">The tooltip.</param>
        /// <param name="showAsShortcut">If set to <c>true</c>, it will be shown
        /// in the profile as shortcut.</param>
        /// <exception cref="ArgumentNullException">path</exception>
        /// <exception cref="ArgumentException">No such file.</exception>
        private Program(String path, String name, String parameters, String tooltip, Boolean showAsShortcut)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            // A missing file is rejected here, so every entry created from a path points to an
            // existing file at creation time.
            if (!File.Exists(path))
            {
                throw new ArgumentException("path");
            }

            // A fresh entry is created, so all settings not set below keep the defaults of a new
            // QualaliaProgram.
            this.qualaliaProgram = new QualaliaProgram();
            this.Path = path;
            // Name must be set before Tooltip, because the tooltip falls back to the name.
            this.Name = name ?? ExtractProgramName();
            this.Tooltip = tooltip ?? this.Name;
            this.Arguments = parameters;
            // Goes through the setter, so SupportsShortcut is set here even when showAsShortcut is
            // false.
            this.ShowAsShortcut = showAsShortcut;
            // Runs last because it reads Path, which is assigned above.
            this.ExtractImageFromFile(this.Path);
            ShowAsShortcutEnabled = true;
        }

        /// <summary>
        /// Extracts the program name, I.e. without extension from the file path.
        /// </summary>
        /// <returns>
        /// The name or String.Empty if the filename could not be extracted
        /// and an error has been logged.
        /// </returns>
        private String ExtractProgramName()
        {
            try
            {
                // Takes only the file name, without the directory.
                var name = new FileInfo(this.Path).Name;
                if (name.Contains("."))
                {
                    // Keeps the text before the first dot, so "my.tool.exe" becomes "my".
                    name = name.Split('.')[0];
                }

                return name;
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
                // An empty name is returned so construction continues; the error is only logged.
                return String.Empty;
            }
        }

        /// <summary>
        /// Extracts the icon from the file at the given path.
        /// </summary>
        /// <param name="path">The path of a file containing an icon.</param>
        private void ExtractImageFromFile(String path)
        {
            if (path != null)
            {
                try
                {
                    // A null result leaves all three images unset, so the getters fall back to the
                    // stored pictures.
                    var icon = Icon.ExtractAssociatedIcon(path);
                    if (icon == null)
                    {
                        return;
                    }
                    // Builds the icons at 32, 16 and 48 pixels from the file's associated icon.
                    this.image = new Icon(icon, 32, 32).ToBitmap();
                    this.lowResolutionImage = new Icon(icon, 16, 16).ToBitmap();
                    this.highResolutionImage = new Icon(icon, 48, 48).ToBitmap();
                }
                catch (Exception e)
                {
                    // Extraction failures are logged and swallowed, so construction does not fail
                    // because of a missing icon.
                    logger.Log(TraceLevel.Error, e);
                }
            }
        }

        private String SpecialProgramsName()
        {
            switch (qualaliaProgram.Name)
            {
                case "MyAccount":
                    // A stored text overrides the localized default for each known operator entry.
                    return string.IsNullOrEmpty(qualaliaProgram.Text) ? Strings.StrManage : qualaliaProgram.Text;
                case "CheckBalance":
                    return string.IsNullOrEmpty(qualaliaProgram.Text) ? Strings.StrCheckBalance : qualaliaProgram.Text;
                case "TopUp":
                    return string.IsNullOrEmpty(qualaliaProgram.Text) ? Strings.StrVoucherText : qualaliaProgram.Text;
                case "TopUpCard":
                    return string.IsNullOrEmpty(qualaliaProgram.Text) ? Strings.StrCreditOrDebit : qualaliaProgram.Text;
                case "DataBundle":
                    // Data bundle and prepaid help use the same default label as card top-up.
                    return string.IsNullOrEmpty(qualaliaProgram.Text) ? Strings.StrCreditOrDebit : qualaliaProgram.Text;
                case "PrepayHelp":
                    return string.IsNullOrEmpty(qualaliaProgram.Text) ? Strings.StrCreditOrDebit : qualaliaProgram.Text;
                default:
                    // Unknown operator entries resolve their stored text as a resource key.
                    return StringsResolverProxy.GetString(qualaliaProgram.Text);                
            }
        }

        private void HandleSpecialPrograms()
        {
            // Asks for 32 pixels before any image is assigned, so this comes only from the store.
            var btnImage = GetImage(32);

            switch (this.qualaliaProgram.Name)
            {
                case "MyAccount":
                    // Reading Name runs SpecialProgramsName, so the title is the stored text or
                    // the localized default.
                    this.TooltipTitle = string.IsNullOrEmpty(Name) ? Strings.StrMyAccountManage : Name;
                    this.Image = btnImage ?? Images.Manage_32x32;
                    // Uses the stored 16-pixel picture only when a stored 32-pixel one was found;
                    // otherwise the built-in one.
                    this.LowResolutionImage = btnImage == null ? Images.manage_account_16x16 : GetImage(16);
                    break;
                case "CheckBalance":
                    this.TooltipTitle = string.IsNullOrEmpty(this.Name) ? Strings.StrMyAccountBalance : Name;
                    this.Image = btnImage ?? Images.CheckBalance_32x32;
                    this.LowResolutionImage = btnImage == null ? Images.balance_check_16x16 : GetImage(16);
                    // Only balance check, top-up and data bundle can set UsesUssd; the other
                    // entries keep it false.
                    this.UsesUssd = this.qualaliaProgram.Channel == ChannelType.Ussd;
                    break;
                case "TopUp":
                    this.TooltipTitle = string.IsNullOrEmpty(Name) ? Strings.StrMyAccountVoucher : Name;
                    this.Image = btnImage ?? Images.Voucher_32x32;
                    if (btnImage == null)
                    {
                        // The low-resolution getter falls back to Image, which was set just above,
                        // so it is not null here and the built-in small voucher icon is not used.
                        this.LowResolutionImage = this.LowResolutionImage ?? Images.voucher_topup_16x16;
                    }
                    else
                    {
                        // GetImage can return the 32-pixel image here when the store has no
                        // 16-pixel picture.
                        this.LowResolutionImage = GetImage(16);
                    }
                    this.UsesUssd = this.qualaliaProgram.Channel == ChannelType.Ussd;
                    break;
                case "TopUpCard":
                    this.TooltipTitle = string.IsNullOrEmpty(Name) ? Strings.StrMyAccountCard : Name;
                    this.Image = btnImage ?? Images.Credit_Card_32x32;
                    this.LowResolutionImage = btnImage == null ? Images.card_16x16 : GetImage(16);
                    break;
                case "DataBundle":
                    this.TooltipTitle = string.IsNullOrEmpty(Name) ? Strings.StrMyAccountCard : Name;
                    this.Image = btnImage ?? Images.Data_addon_32x32;
                    this.LowResolutionImage = btnImage == null ? Images.data_addon_16x16 : GetImage(16);
                    this.UsesUssd = this.qualaliaProgram.Channel == ChannelType.Ussd;
                    break;
                case "PrepayHelp":
                    this.TooltipTitle = string.IsNullOrEmpty(Name) ? Strings.StrMyAccountCard : Name;
                    this.Image = btnImage ?? Images.Prepay_Help_32x32;
                    this.LowResolutionImage = btnImage == null ? Images.Prepay_Help_16x16 : GetImage(16);
                    break;
                default:
                    this.TooltipTitle = string.IsNullOrEmpty(Name) ? string.Empty : Name;
                    this.Image = btnImage ?? Images.NoImage;
                    // Because Image is already set, GetImage returns it when no stored picture of
                    // that size exists, so NoImage is reached only in rare cases.
                    this.LowResolutionImage = GetImage(16) ?? Images.NoImage;
                    this.HighResolutionImage = GetImage(48) ?? Images.NoImage;
                    break;
            }
        }
        public override Boolean Equals(Object obj)
        {
            var o = obj as Program;
            if (o == null)
            {
                return false;
            }
            // Equality and hashing use only the unique id, so two wrappers around entries with the
            // same id are equal.
            return qualaliaProgram.UniqueId.Equals(o.qualaliaProgram.UniqueId);
        }

        public override Int32 GetHashCode()
        {
            return qualaliaProgram.UniqueId.GetHashCode();
        }

        public override String ToString()
        {
            return String.Format(
                "Name={0}|{1};Type={2};IsOpCo={3};Path={4};Arguments={5};Visible={6};Shortcut={7}|Enabled={8};Options={9}",
                Name, ProgramName, ProgramType, IsOpCo.ToString(), Path, Arguments, IsVisible.ToString(), ShowAsShortcut.ToString(), ShowAsShortcutEnabled.ToString(), Options);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        private void Dispose(bool disposing)
        {
            // Repeated calls do nothing after the first.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                if (this.lowResolutionImage != null)
                {
                    // Disposes only the fields; an image returned from the store through a getter
                    // fallback is not owned here.
                    this.lowResolutionImage.Dispose();
                }

                if (this.highResolutionImage != null)
                {
                    this.highResolutionImage.Dispose();
                }

                if (this.image != null)
                {
                    // Built-in images can be assigned to these fields, so disposing them also
                    // disposes the shared picture.
                    this.image.Dispose();
                }
            }

            this.disposed = true;
        }
    }
}
