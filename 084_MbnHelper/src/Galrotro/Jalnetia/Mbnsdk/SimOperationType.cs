/*
 * Tells a SIM operation on the PIN apart from one on the PUK.
 */
using Galrotro.Jalnetia.Contracts;
using MbnHelper;


namespace Galrotro.Jalnetia.Mbnsdk
{
    internal enum SimOperationType
    {
        PinOperation,
        PukOperation
    }
}
