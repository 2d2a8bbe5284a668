namespace Galrotro.Gui.View.Usage
{
    /// <summary>
    /// Keys of the usage ribbon tab's groups; the tools' keys extend them.
    /// </summary>
    internal static class Keys
    {
        internal const string UsageRibbonTabLimits = "UsageRibbonTab.Limits";
        internal const string UsageRibbonTabData = "UsageRibbonTab.Data";
    }
}
