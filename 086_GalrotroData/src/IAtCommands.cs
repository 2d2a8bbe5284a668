/*
 * Contract for sending one AT command string, with no result returned.
 */
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
    [ComVisible(false)]
    public interface IAtCommands
    {
        void SendATCommand(string atCommand);
    }
}
