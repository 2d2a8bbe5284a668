/*
 * Serial port settings, with Parity held as a single char and Baud unsigned.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public struct PortConfiguration
    {
        public char Parity;
        public int Bits;
        public int Stop;
        public uint Baud;
        public bool retcode;
    }
}
