namespace Galrotro.MbbManagement.Sms
{
    /// <summary>
    /// Identifiers of the information elements in a user data header (3GPP TS 23.040) that the
    /// decoder reads.
    /// </summary>
    public enum MbbSmsIeType
    {
        ConcatenatedShortMessage08 = 0x00,
        ConcatenatedShortMessage16 = 0x08,
        NationalLanguageSingleShift = 0x24,
        NationalLanguageLockingShift = 0x25
    }
}
