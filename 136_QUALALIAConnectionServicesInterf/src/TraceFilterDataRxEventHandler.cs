/*
 * Handler type for received-data trace filters; its bool result crosses interop as one byte.
 */
using System.Runtime.InteropServices;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    [return: MarshalAs(UnmanagedType.U1)]
    public delegate bool TraceFilterDataRxEventHandler(object sender, TraceFilterDataRxEventArgs e);
}
