namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Network registration state; the values are those of MBN_REGISTER_STATE, from which the state
    /// is cast. Device-access callers name None also Unknown and NotSet, and Denied also Bad.
    /// </summary>
    public enum MbbRegisterState
    {
        None = 0,
        Unknown = None,
        NotSet = None,
        Deregistered = 1,
        Searching = 2,
        Home = 3,
        Roaming = 4,
        Partner = 5,
        Denied = 6,
        Bad = Denied
    }
}
