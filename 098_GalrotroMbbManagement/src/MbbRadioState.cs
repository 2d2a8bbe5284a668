namespace Galrotro.MbbManagement
{
    /// <summary>
    /// State of a hardware or software radio switch; the values are those of MBN_RADIO.
    /// </summary>
    public enum MbbRadioState
    {
        Off = 0,
        On = 1
    }
}
