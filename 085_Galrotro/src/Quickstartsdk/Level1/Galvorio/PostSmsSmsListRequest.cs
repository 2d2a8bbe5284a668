/*
 * Paging and filter values that PostSmsSmsList formats into <PageIndex>, <ReadCount>, <BoxType>,
 * <SortType>, <Ascending>, <UnreadPreferred> and <token>, unchanged as strings.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    internal class PostSmsSmsListRequest
    {
        #region Properties
        internal string PageIndex { get; set; }
        internal string ReadCount { get; set; }
        internal string BoxType { get; set; }
        internal string SortType { get; set; }
        internal string Ascending { get; set; }
        internal string UnreadPreferred { get; set; }
        internal string DecryptedToken { get; set; }
        #endregion
    }
}
