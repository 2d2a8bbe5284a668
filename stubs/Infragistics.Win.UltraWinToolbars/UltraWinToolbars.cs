// Stand-in for the third-party Infragistics toolbar library (Infragistics.Win.UltraWinToolbars),
// which NuGet does not serve, written from the callers: only the types that 093's IToolbar names,
// without members. To be filled with what the views use when they come in (Step 6).

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// A set of state tools of the toolbar of which one at a time is checked.
    /// </summary>
    public class OptionSet
    {
    }

    /// <summary>
    /// The application menu of the ribbon.
    /// </summary>
    public class ApplicationMenu
    {
    }
}
