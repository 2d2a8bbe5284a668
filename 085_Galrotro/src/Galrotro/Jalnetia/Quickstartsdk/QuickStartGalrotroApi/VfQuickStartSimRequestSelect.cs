/*
 * Builds the SIM select query, written as QuickStart/SIM/Request/Select with an empty Select
 * element; GalrotroSimHandler.GetSimData posts it.
 */
using System.Xml.Serialization;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    [XmlRoot(ElementName = "QuickStart")]
    public class VfQuickStartSimRequestSelect
    {
        public VfQuickStartSimRequestSelect()
        {
            sim = new QuickStartSIM();
            sim.Request = new QuickStartSIMRequest();
            sim.Request.Select = new QuickStartSIMRequestSelect();
        }
        [XmlElement(ElementName = "SIM")]
        public QuickStartSIM sim { get; set; }
    }

    /// <summary>
    /// Has no members, so its element is always empty.
    /// </summary>
    public class QuickStartSIMRequestSelect
    {
    }
}
