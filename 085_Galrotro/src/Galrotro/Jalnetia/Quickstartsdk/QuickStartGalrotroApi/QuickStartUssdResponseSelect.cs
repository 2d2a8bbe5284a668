namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML request
    /// </summary>
    public class QuickStartUssdResponseSelect
    {
        #region xml attributes

        /// <summary>
        /// Gets or sets the USSD message
        /// </summary>
        [XmlElement]
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the operation type
        /// </summary>
        [XmlElement]
        public int OperationType { get; set; }

        #endregion
    }
}
