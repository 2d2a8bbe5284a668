/*
 * Event data for Ipv6StatusChanged: the constructor sets an enabled flag, an L2SetNicDataError
 * reason and a Windows error text.
 */
using System;
namespace Galrotro.Core.Contracts
{
    public class Ipv6StatusChangedEventArgs : EventArgs
    {
        public Ipv6StatusChangedEventArgs(bool enabled, L2SetNicDataError reason, string windowsError)
        {
            Enabled = enabled;
            Reason = reason;
            WindowsError = windowsError;
        }

        /// <summary>
        /// Private setters mean the values are fixed once the constructor returns.
        /// </summary>
        public bool Enabled { get; private set; }

        public L2SetNicDataError Reason { get; private set; }

        public string WindowsError { get; private set; }
    }
}
