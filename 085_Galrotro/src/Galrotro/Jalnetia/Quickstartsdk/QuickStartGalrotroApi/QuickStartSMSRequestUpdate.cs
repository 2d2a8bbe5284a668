namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML request
    /// </summary>
    public class QuickStartSMSRequestUpdate
    {
        #region xml attributes

        /// <summary>
        /// Gets or sets the service center address
        /// </summary>
        [XmlElement]
        public string ServiceCenter { get; set; }

        #endregion
    }
}
