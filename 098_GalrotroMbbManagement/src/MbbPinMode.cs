namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Whether the PIN check is switched on; the values are those of MBN_PIN_MODE.
    /// </summary>
    public enum MbbPinMode
    {
        None = 0,
        Enabled = 1,
        Disabled = 2
    }
}
