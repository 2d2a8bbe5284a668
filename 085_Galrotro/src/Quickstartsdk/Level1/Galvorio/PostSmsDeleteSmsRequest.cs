/*
 * Holds the message indexes to delete. The constructor creates IndexList, so callers only add to
 * it, and each entry becomes one <Index> element.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Collections.Generic;

    internal class PostSmsDeleteSmsRequest
    {
        #region Properties
        internal List<int> IndexList { get; private set; }
        internal string DecryptedToken { get; set; }
        #endregion
        #region Constructors
        internal PostSmsDeleteSmsRequest()
        {
            this.IndexList = new List<int>();
        }
        #endregion
    }
}
