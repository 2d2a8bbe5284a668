/*
 * Event payload carrying one IUsage value; the constructor stores it without a null check, and
 * handlers can only read it.
 */
namespace Galrotro.Contracts.Model
{
    #region Usings

    using System;

    #endregion

    public class UsageEventArgs : EventArgs
    {
        public IUsage Usage { get; private set; }

        public UsageEventArgs(IUsage usage)
        {
            Usage = usage;
        }
    }
}
