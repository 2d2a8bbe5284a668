/*
 * Holds the SIM lock reply fields as raw strings without parsing. The first two bind to elements
 * named like their properties, the last two to lowercase-initial names.
 */
#region Using Directives

using System.Xml.Serialization;

#endregion

namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
    [XmlRootAttribute(ElementName="response")]
    public class SimlockState
    {
        [XmlElementAttribute]public string SimLockEnable{get;set;}
        [XmlElementAttribute]public string SimLockRemainTimes{get;set;}
        [XmlElementAttribute("pSimLockEnable")]public string PSimLockEnable{get;set;}
        [XmlElementAttribute("pSimLockRemainTimes")]public string PSimLockRemainTimes{get;set;}
    }
}
