namespace Galrotro.JumplistExecuter
{
    using System;

    /// <summary>
    /// This interface defines the methods that needs to be implemented by the provider when the class is passed as remoting object.
    /// </summary>
    public interface IRemotingInstanceProvider
    {
        /// <summary>
        /// Gets the the remoting access interface.
        /// </summary>
        /// <typeparam name="T">Type of the interface to get</typeparam>
        /// <returns>The instance stored</returns>
        T GetAnInstanceOf<T>();

        /// <summary>
        /// calls the remoting access.
        /// </summary>
        /// <param name="functionName">Name of the function to be executed.</param>
        void CallRemotingAccess(string functionName);

        /// <summary>
        /// Logs the specified exception using the logger as per config
        /// </summary>
        void LogException(Exception ex);
    }
}
