#region Using Directives

using System.Xml.Serialization;

#endregion

namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
    /// <summary> This class corresponds to the class request .
    /// </summary>
    [XmlRoot(ElementName="request")]
    public class PinOperation
    {
        /// <summary> Type of operation. Valids values : 0, 1, 2, 3  and 4.
        /// </summary>
        [XmlElement]public string OperateType{get;set;}

        /// <summary> Pin operation current pin. 
        /// </summary>
        [XmlElement]public string CurrentPin{get;set;}

        /// <summary> Pin operation new pin. 
        /// </summary>
        [XmlElement]public string NewPin{get;set;}

        /// <summary> Pin operation pin-cod puk. 
        /// </summary>
        [XmlElement]public string PukCode{get;set;}

        /// <summary>
        /// The lowercase "token" element name must match what the modem expects in a request.
        /// </summary>
        [XmlElement(ElementName="token")]
        public string Token{get;set;}
    }
}
