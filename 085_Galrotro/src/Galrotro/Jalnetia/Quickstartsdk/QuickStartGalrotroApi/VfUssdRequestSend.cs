namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML request
    /// </summary>
    [XmlRoot(ElementName = "QuickStart")]
    public class VfUssdRequestSend
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VfUssdRequestSend" /> class.
        /// </summary>
        public VfUssdRequestSend()
        {
            // The request chain is built in advance so the serializer writes the USSD, Request and
            // Send elements; Command is left empty for the caller to set.
            this.ussd = new QuickStartUssd();
                
            this.ussd.Request = new QuickStartUssdRequest();
            this.ussd.Request.Send = new QuickStartUssdRequestSend();
        }

        #region xml attributes

        /// <summary>
        /// Gets or sets the USSD model object
        /// </summary>
        [XmlElement(ElementName = "USSD")]
        public QuickStartUssd ussd { get; set; }		

        #endregion
    }
}
