/*
 * Handler type for update-event trace filters; its bool result crosses interop as one byte.
 */
using System.Runtime.InteropServices;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    [return: MarshalAs(UnmanagedType.U1)]
    public delegate bool TraceFilterUpdEvtEventHandler(object sender, TraceFilterUpdEvtEventArgs e);
}
