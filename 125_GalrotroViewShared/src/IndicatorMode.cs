namespace Galrotro.View.Shared
{
    /// <summary>
    /// When the indicator of an ordered list item is shown.
    /// </summary>
    public enum IndicatorMode
    {
        ShowAlways,
        ShowNever,
        ShowIfGrouped,
        /// <summary>
        /// Always shown, in black (the devices' priority numbers).
        /// </summary>
        Black,

        // Names the shortcut page (126) uses: its programs are numbered beside their button and check box
        ButtonAndCheckBox = ShowAlways
    }
}
