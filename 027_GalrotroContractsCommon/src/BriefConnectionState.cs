/*
 * Four connection summaries, ordered 0 to 3; ConnectedWithData is the default value 0.
 */
namespace Galrotro.Contracts.Common
{
    public enum BriefConnectionState
    {
        ConnectedWithData,
        ConnectedNoData,
        NotConnected,
        Inactive
    }    
}
