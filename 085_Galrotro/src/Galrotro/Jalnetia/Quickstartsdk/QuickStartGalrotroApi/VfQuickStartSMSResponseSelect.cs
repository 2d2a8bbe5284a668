namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML response
    /// </summary>
    public class VfQuickStartSMSResponseSelect
    {        
        #region xml attributes
        #endregion
    }
}
