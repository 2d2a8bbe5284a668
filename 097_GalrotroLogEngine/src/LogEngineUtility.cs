using System;

namespace Galrotro.LogEngine
{
    /// <summary>
    /// Logger provider.
    /// </summary>
    internal static class LogEngineUtility
    {
        /// <summary>
        /// Gets the name of the app domain.
        /// </summary>
        /// <returns>returns <see langword="string"/> appdomainname.</returns>
        internal static string GetAppDomainName()
        {
            // The friendly name is cut at the first dot, e.g. "Client.exe" gives "Client". A name
            // starting with a dot, or with none, is kept whole.
            string appDomainName = AppDomain.CurrentDomain.FriendlyName;
            int endOfName = appDomainName.IndexOf('.');
            if (endOfName > 0)
            {
                appDomainName = appDomainName.Remove(endOfName);
            }

            return appDomainName;
        }
    }
}
