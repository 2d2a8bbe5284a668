namespace Quickstartsdk.Level1.Galvorio
{
    /// <summary>
    /// NewsType is a string code: "0", "1" or "2" as listed.
    /// </summary>
    public class Item
    {
        /// <summary>
        /// Type of news
        /// 0: none
        /// 1: New SMS
        /// 2: Storage memory is full
        /// </summary>
        public string NewsType { get; set; }
    }
}
