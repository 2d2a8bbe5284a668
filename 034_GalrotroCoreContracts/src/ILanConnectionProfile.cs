namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// This interface describes the lan connection profile.
    /// </summary>
    public interface ILanConnectionProfile : IConnectionProfile
    {
        /// <summary>
        /// Invalidates the lan connection profile object.
        /// </summary>
        void InvalidateObject();
    }
}
