namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Registration mode; the values are those of MBN_REGISTER_MODE.
    /// </summary>
    public enum MbbRegisterMode
    {
        None = 0,
        Automatic = 1,
        Manual = 2
    }
}
