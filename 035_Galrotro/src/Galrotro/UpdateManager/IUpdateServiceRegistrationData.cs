/*
 * Read-only registration settings: host URL, language, product and version codes, plus a required
 * flag; WriteRegistrationHash is its only method.
 */
namespace Galrotro.UpdateManager
{
    public interface IUpdateServiceRegistrationData
    {
        string HostUrl { get; }
        string Language { get; }
        string ProductCode { get; }
        string VersionCode { get; }
        bool IsRegistrationRequired { get; }

        /// <summary>
        /// Записать хэш регистрации
        /// </summary>
        void WriteRegistrationHash();
    }
}
