/*
 * Reads the <SimLockEnable> child of the <response> document as a string.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System.Xml.Serialization;

    [XmlRoot("response")]
    public class GetPinSimlockResponse
    {
        #region Properties
        public string SimLockEnable { get; set; }
        #endregion
    }
}
