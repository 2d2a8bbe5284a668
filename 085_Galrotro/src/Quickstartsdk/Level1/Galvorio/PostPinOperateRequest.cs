/*
 * Values that PostPinOperate formats into the <OperateType>, <CurrentPin>, <NewPin>, <PukCode> and
 * <token> elements of its request.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    internal class PostPinOperateRequest
    {
        #region Properties
        internal string OperateType { get; set; }
        internal string CurrentPin { get; set; }
        internal string NewPin { get; set; }
        internal string PukCode { get; set; }
        internal string DecryptedToken { get; set; }
        #endregion
    }
}
