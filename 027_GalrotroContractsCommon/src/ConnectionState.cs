/*
 * Two-value connection state; Connected is the default value 0.
 */
namespace Galrotro.Contracts.Common
{
    public enum ConnectionState
    {
        Connected,
        NotConnected
    }  
}
