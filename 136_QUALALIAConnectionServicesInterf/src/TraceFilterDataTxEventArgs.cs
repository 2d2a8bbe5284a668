using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    /// <summary>
    /// Asks whether this command sent to the device should be traced.
    /// </summary>
    public class TraceFilterDataTxEventArgs : EventArgs
    {
        public TraceFilterDataTxEventArgs(string command)
        {
            this.command = command;
        }

        public string Command { get { return command; } }

        private readonly string command;
    }
}
