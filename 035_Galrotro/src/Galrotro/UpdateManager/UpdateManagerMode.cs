/*
 * Declares an enum with two named modes, Silent and Visible.
 */
namespace Galrotro.UpdateManager
{
    public enum UpdateManagerMode
    {
        Silent,
        Visible
    }
}
