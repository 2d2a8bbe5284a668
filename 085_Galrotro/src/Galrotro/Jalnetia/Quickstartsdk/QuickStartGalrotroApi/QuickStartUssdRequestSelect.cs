namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    using System.Xml.Serialization;
    
    /// <summary>
    /// Model class for Quickstart XML request
    /// </summary>
    public class QuickStartUssdRequestSelect
    {
        #region xml attributes
        #endregion
    }
}
