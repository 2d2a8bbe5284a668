/*
 * Values that PostSmsSendSms formats into its request: a single <Phone>, plus <Sca>, <Content>,
 * <Length>, <Date> and <token>, all inserted as given.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    internal class PostSmsSendSmsRequest
    {
        #region Properties
        internal string Phone { get; set; }
        internal string Sca { get; set; }
        internal string Content { get; set; }
        internal string Length { get; set; }
        internal string Date { get; set; }
        internal string DecryptedToken { get; set; }
        #endregion
    }
}
