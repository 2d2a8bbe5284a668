namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML request
    /// </summary>
    public class QuickStartUssdRequestSend
    {
        #region xml attributes

        /// <summary>
        /// Gets or sets the USSD command
        /// </summary>
        [XmlElement]
        public string Command { get; set; }

        #endregion
    }
}
