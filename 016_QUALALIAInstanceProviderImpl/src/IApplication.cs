namespace QUALALIA.InstanceProvider.Impl
{
    /// <summary>
    /// Defines an interface for implementors.
    /// </summary>
    public interface IApplication
    {
        /// <summary>
        /// Starts the Application.
        /// </summary>
        void Run();
    }
}
