using System;

namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Define all environment information
    /// </summary>
    public interface IEnvironmentData
    {
        /// <summary>
        /// Product information
        /// </summary>
        IProductData Product { get; }

        /// <summary>
        /// Operating system information
        /// </summary>
        IOperatingSystemData OperatingSystem { get; }

        /// <summary>
        /// Hardware information
        /// </summary>
        IHardwareData Hardware { get; }

        /// <summary>
        /// File system information
        /// </summary>
        IFileSystemData FileSystem { get; }

        /// <summary>
        /// Operational company information
        /// </summary>
        IOpcoData Opco { get; }

        /// <summary>
        /// Language/CultureInfo information
        /// </summary>
        ILanguageData Languages { get; }
    }
}
