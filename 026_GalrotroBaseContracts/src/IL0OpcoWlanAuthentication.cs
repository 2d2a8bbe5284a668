namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// The authentication of a network predefined by the operator
    /// </summary>
    public interface IL0OpcoWlanAuthentication
    {
    }
}
