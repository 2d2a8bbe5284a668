/*
 * One <Message> of the SMS list reply. Children map by property name except Status and Type, which
 * read <Smstat> and <SmsType>. Every value, Index included, stays a string.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Xml.Serialization;

    public class PostSmsSmsListMessage
    {
        #region Properties
        [XmlElement(ElementName = "Smstat", IsNullable = false)]
        public string Status { get; set; }
        public string Index { get; set; }
        public string Phone { get; set; }
        public string Content { get; set; }
        public string Date { get; set; }
        public string Sca { get; set; }
        [XmlElement(ElementName = "SmsType", IsNullable = false)]
        public string Type { get; set; }
        #endregion
    }
}
