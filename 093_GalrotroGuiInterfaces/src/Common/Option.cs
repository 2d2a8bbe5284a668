/*
 * A generic option value with a display name and a selected flag, plus a static set of localized
 * option page names. Every constructor chains down to Option(value, selected). The display name
 * comes from a resource lookup, from the raw string, or from value.ToString(). The page names are
 * resource strings with their first ampersand removed.
 */
namespace Galrotro.Gui.Interfaces.Common
{
    public class Option<T> : IOption
    {
        public string DisplayName { get; private set; }

        public object Value { get; private set; }

        /// <summary>
        /// The typed version of the option's value.
        /// </summary>
        public T TypedValue
        {
            // Casts the boxed Value back to T. Value is only set from a T in the constructor, so
            // the cast holds, and value types are unboxed.
            get { return (T)Value; }
        }

        public bool Selected { get; set; }

        /// <summary>
        /// Every other constructor chains here directly or indirectly. Used on its own, it leaves
        /// DisplayName null.
        /// </summary>
        public Option(T value, bool selected)
        {
            Value = value;
            Selected = selected;
        }

        public Option(string displayName, T value, bool selected, bool useResource)
            : this(value, selected)
        {
            // With useResource set, a non-empty displayName is treated as a resource key and the
            // lookup result replaces it. Otherwise the text is used as given, including null or
            // empty.
            if (useResource && !string.IsNullOrEmpty(displayName))
            {
                displayName = Galrotro.Resources.Strings.ResourceManager.GetString(displayName);
            }
            DisplayName = displayName;
        }

        /// <summary>
        /// Defaults useResource to true, so displayName is treated as a resource key.
        /// </summary>
        public Option(string displayName, T value, bool selected)
            : this(displayName, value, selected, true)
        {
        }

        public Option(string displayName, T value)
            : this(displayName, value, false)
        {
        }

        public Option(T value)
            : this(value, false)
        {
            // try to set the display name from the value

            var val = value.ToString();
            // Falls back to the value's own text; for example, Option(true) shows "True". The
            // value must not be null here.
            DisplayName = val;
        }

        public override string ToString()
        {
            // For example, new Option<bool>(true) gives: Option "True" = True, Selected = False.
            return string.Format("Option \"{0}\" = {1}, Selected = {2}", DisplayName, Value, Selected);
        }
    }

    public static class OptionPresenterNames
    {
        private static string CleanAmpersand(string source)
        {
            // Removes only the first '&', so "&Start" becomes "Start" and "A && B" becomes "A &
            // B".
            var index = source.IndexOf('&');
            if (index > -1)
                source = source.Remove(index, 1);
            return source;
        }

        /// <summary>
        /// These fields are evaluated once, in field order, when the class is initialized, and keep
        /// that text afterward.
        /// </summary>
        public static readonly string StartAndExit = CleanAmpersand(Galrotro.Resources.Strings.StringStartup);
        public static readonly string SoftwareConflicts = CleanAmpersand(Galrotro.Resources.Strings.StringConflicts);
        public static readonly string Language = CleanAmpersand(Galrotro.Resources.Strings.ChangeLanguageCaption);
        public static readonly string AccountType = CleanAmpersand(Galrotro.Resources.Strings.StringAccountType);
        public static readonly string Locking = CleanAmpersand(Galrotro.Resources.Strings.StringLocking);
        public static readonly string Diagnostics = CleanAmpersand(Galrotro.Resources.Strings.StringDiagnostics);
        public static readonly string ToolTipOptions = CleanAmpersand(Galrotro.Resources.Strings.StringToolTipOptions);
        public static readonly string UsageRibbon = CleanAmpersand(Galrotro.Resources.Strings.StrUsageTabName);
        public static readonly string MainRibbon = CleanAmpersand(Galrotro.Resources.Strings.ConnectionStatusTabName);
        public static readonly string ConnectionRibbon = CleanAmpersand(Galrotro.Resources.Strings.ConnectionPriorityTabName);
        public static readonly string DeviceRibbon = CleanAmpersand(Galrotro.Resources.Strings.StrDeviceTabName);
        public static readonly string ProgramRibbon = CleanAmpersand(Galrotro.Resources.Strings.StrProgramTabName);
    }
}
