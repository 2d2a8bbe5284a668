/*
 * Groups the outcomes of five device operations found under a Connection element of a news reply,
 * each given as a code with a description.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    //<Connection>
    //    <DeviceUpdateResult>
    //        <Code>0</Code>            
    //        <Description>ok</Description>
    //    </DeviceUpdateResult>
    //    <ConnectResult>
    //        <Code>0</Code>            
    //        <Description>ok</Description>
    //    </ConnectResult>
    //    <DisconnectResult>
    //        <Code>0</Code>            
    //        <Description>ok</Description>
    //    </DisconnectResult>
    //    <SearchNetworkResult>
    //        <Code>0</Code>            
    //        <Description>ok</Description>
    //    </SearchNetworkResult>
    //    <CurrNetworkUpdateResult>
    //        <Code>0</Code>            
    //        <Description>ok</Description>
    //    </CurrNetworkUpdateResult>
    //</Connection>
    public class QsConnectionResults
    {
        /// <summary>
        /// Element names come from the property names, so renaming any of these five properties
        /// changes the XML element it matches.
        /// </summary>
        [XmlElement]
        public QuickStartOperationalResults DeviceUpdateResult { get; set; }

        [XmlElement]
        public QuickStartOperationalResults ConnectResult { get; set; }

        [XmlElement]
        public QuickStartOperationalResults DisconnectResult { get; set; }

        [XmlElement]
        public QuickStartOperationalResults SearchNetworkResult { get; set; }

        [XmlElement]
        public QuickStartOperationalResults CurrNetworkUpdateResult { get; set; }
    }
}
