/*
 * A volume broadcast giving the logical units and whether it affects media or is a network volume.
 */
namespace Galrotro.Base.Contracts
{
    public interface IWin32DevBroadcastVolume : IWin32DevBroadcastHdr
    {
        string LogicalUnits { get; }
        bool AffectsMedia { get; }
        bool IsNetworkVolume { get; }
    }
}
