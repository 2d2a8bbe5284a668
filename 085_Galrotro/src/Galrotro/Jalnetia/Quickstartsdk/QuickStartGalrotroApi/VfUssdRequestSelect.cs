namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML request
    /// </summary>
    [XmlRoot(ElementName = "QuickStart")]
    public class VfUssdRequestSelect
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VfUssdRequestSelect" /> class.
        /// </summary>
        public VfUssdRequestSelect()
        {
            // Only Select is created, so the serialized request carries an empty Select element
            // and no Send element.
            this.ussd = new QuickStartUssd();
                
            this.ussd.Request = new QuickStartUssdRequest();
            this.ussd.Request.Select = new QuickStartUssdRequestSelect();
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
