/*
 * Event payload carrying one IGuiDevice; the constructor stores it without a null check, and
 * handlers can only read it.
 */
namespace Galrotro.Contracts.Model
{
    #region Usings

    using System;
    using Galrotro.Core.Contracts;

    #endregion

    public class DeviceEventArgs : EventArgs
    {
        public IGuiDevice Device { get; private set; }

        public DeviceEventArgs(IGuiDevice device)
        {
            Device = device;
        }
    }
}
