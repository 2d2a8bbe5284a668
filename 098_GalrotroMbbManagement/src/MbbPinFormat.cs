namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Characters a PIN may contain; the values are those of MBN_PIN_FORMAT.
    /// </summary>
    public enum MbbPinFormat
    {
        NONE = 0,
        NUMERIC = 1,
        ALPHANUMERIC = 2
    }
}
