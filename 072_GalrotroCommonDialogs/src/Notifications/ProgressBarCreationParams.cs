namespace Galrotro.CommonDialogs.Notifications
{
    /// <summary>
    /// What a progress window shows and how long it may stay open: title, description, the text
    /// under the bar, the bar's range, the timeout in seconds and whether Cancel is hidden.
    /// A class, so the corrections ProgressMessage makes reach the caller's instance.
    /// </summary>
    public class ProgressBarCreationParams
    {
        public ProgressBarCreationParams(string title, string description, string progressText, int minimumValue, int maximumValue, int timeToTimeout, bool disableCancel)
        {
            Title = title;
            Description = description;
            ProgressText = progressText;
            MinimumValue = minimumValue;
            MaximumValue = maximumValue;
            TimeToTimeout = timeToTimeout;
            DisableCancel = disableCancel;
        }

        /// <summary>
        /// No text under the bar and the range 0..100, as BaseThread creates its bars.
        /// </summary>
        public ProgressBarCreationParams(string title, string description, int timeToTimeout, bool disableCancel)
            : this(title, description, string.Empty, 0, 100, timeToTimeout, disableCancel)
        {
        }

        public string Title { get; set; }
        public string Description { get; set; }
        public string ProgressText { get; set; }
        public int MinimumValue { get; set; }
        public int MaximumValue { get; set; }
        public int TimeToTimeout { get; set; }
        public bool DisableCancel { get; set; }
    }
}
