/*
 * Declares QuickStartNetworkType with three values: G2, G3 and G4.
 */
namespace Quickstartsdk.Level1.Galrotro
{
    public enum QuickStartNetworkType
    {
        G2, G3, G4
    }
}
