/*
 * Carries the result of a PIN entry, read from the SIM element of a news reply as a code with its
 * description.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    //<SIM>
    //    <PINEnterResult>
    //        <Code>3</Code>            
    //        <Description>PIN required</Description>
    //    </PINEnterResult>
    //</SIM>
    public class QsSimResults
    {
        [XmlElement]
        public QuickStartOperationalResults PINEnterResult { get; set; }
    }
}
