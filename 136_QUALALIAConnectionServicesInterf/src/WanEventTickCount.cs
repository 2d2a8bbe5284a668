/*
 * Callback type that returns a 64-bit tick count on each call.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public delegate long WanEventTickCount();
}
