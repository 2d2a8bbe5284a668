using System;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Mutable event data with new and old partner names; either is null if never set.
    /// </summary>
    public class OpcoChangedArgs : EventArgs
    {
        public string NewPartnerName { get; set; }

        public string OldPartnerName { get; set; }
    }
}
