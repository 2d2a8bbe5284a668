namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Authentication protocol of a connection profile (the AuthProtocol element of the profile
    /// XML).
    /// </summary>
    public enum MbbSecurityType
    {
        Unknown,
        None,
        Pap,
        Chap,
        MsChap
    }
}
