namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Cellular technology family of a device; the values are those of MBN_CELLULAR_CLASS.
    /// </summary>
    public enum MbbCellularClass
    {
        None = 0,
        GSM = 1,
        CDMA = 2
    }
}
