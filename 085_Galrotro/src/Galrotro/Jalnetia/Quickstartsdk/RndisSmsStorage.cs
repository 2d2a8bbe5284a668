/*
 * Holds one SMS list reference, which is replaced by SetSmsList and returned as is by GetSmsList.
 */
using System.Collections.Generic;
using Galrotro.Jalnetia.Contracts;
using CommonObjects.Level0;

namespace Galrotro.Jalnetia.Quickstartsdk
{
    class RndisSmsStorage
    {
        private IList<IncomingSms> incomingSmsList;

        /// <summary>
        /// selected is ignored. The method returns the stored list itself, or null before
        /// SetSmsList has been called.
        /// </summary>
        internal IList<IncomingSms> GetSmsList(Galrotro.Jalnetia.Contracts.JalnetiaSmsAttribute selected)
        {
            return incomingSmsList;
        }

        internal void SetSmsList(IList<IncomingSms> list)
        {
            incomingSmsList = list;
        }
    }

}
