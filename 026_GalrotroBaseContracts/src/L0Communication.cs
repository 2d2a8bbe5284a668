namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Values 0 to 3.
    /// </summary>
    public enum L0Communication
    {
        On = 0,
        Off = 1,
        OnNoUI = 2,
        NotSupported = 3,
        Disabled = Off,
        Restricted = OnNoUI,
        SIM = NotSupported,

        // Names the core and the GUI use
        EnabledByUser = On,
        Forbidden = Off,
        NotApplicable = OnNoUI,
    }
}
