namespace Galrotro.MbbManagement.Sms
{
    /// <summary>
    /// National language of a GSM 7-bit shift table (3GPP TS 23.038); Reserved means the default
    /// alphabet.
    /// </summary>
    public enum MbbSmsLanguageId
    {
        Reserved = 0,
        Turkish = 1,
        Spanish = 2
    }
}
