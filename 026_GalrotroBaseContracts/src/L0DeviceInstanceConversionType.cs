namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Unknown is 0, the default value.
    /// </summary>
    public enum L0DeviceInstanceConversionType
    {
        Unknown,
        None,
        Galvorio_1,
        Zte_1,
        Zte_2
    }
}
