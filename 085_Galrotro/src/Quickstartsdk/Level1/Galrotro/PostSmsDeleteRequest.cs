/*
 * Input for PostSmsDelete: the list starts empty, and each index becomes one SmsMessage id in the
 * Delete element.
 */
using System.Collections.Generic;

namespace Quickstartsdk.Level1.Galrotro
{
    internal class PostSmsDeleteRequest
    {
        internal List<int> IndexList { get; private set; }

        internal PostSmsDeleteRequest()
        {
            this.IndexList = new List<int>();
        }
    }
}
