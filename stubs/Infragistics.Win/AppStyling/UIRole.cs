// Stand-in for Infragistics' Infragistics.Win.AppStyling.UIRole, written from the callers: the named part of a
// control an application style addresses.
namespace Infragistics.Win.AppStyling
{
    public class UIRole
    {
        public UIRole(string name) { Name = name; }

        public string Name { get; private set; }
    }
}
