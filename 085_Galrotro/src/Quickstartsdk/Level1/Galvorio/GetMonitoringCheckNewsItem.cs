/*
 * One <item> of the news check reply, holding its <NewsType> text.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    public class GetMonitoringCheckNewsItem
    {
        #region Properties
        public string NewsType { get; set; }
        #endregion
    }
}
