#region Using Directives

#region Using Directives

using System.Xml.Serialization;

#endregion

#endregion

namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
    /// <summary>
    /// Both fields stay raw strings; the caller has to map them to connection states.
    /// </summary>
    [XmlRootAttribute(ElementName="response")]
    public class CsPsState
    {
        /// <summary> Gets a string value specifying the state of a registration in the network Cs of Radio equipment 
        ///           in the following format (which must be matched to are CONNECTION_STATUS enum).
        /// </summary>
        [XmlElementAttribute("csstate")] public string CsState {get;set;}

        /// <summary> Gets a string which represents the retistration status of the device in the network. 
        ///           in the following format (which must be matched to are CONNECTION_STATUS enum).
        /// </summary>
        [XmlElementAttribute("psstate")] public string PsState{get;set;}
   }
}
