/*
 * A process-wide singleton that lazily builds and caches the environment descriptors for product,
 * operating system, hardware, file system, operator data and languages. Each of the six descriptor
 * getters takes the same static lock, so every descriptor is constructed once even when first
 * accessed concurrently, and later reads return the cached object. Hardware, FileSystem and Opco
 * read Product.Started, and FileSystem also reads Hardware, so asking for them builds their
 * dependencies first. ToString goes through all six getters and therefore forces every descriptor
 * into existence.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using SysEnvironmentVariableTarget = System.EnvironmentVariableTarget;

namespace Galrotro.Platform
{
    /// <summary>
    /// EnvironmentData.
    /// </summary>
    public class EnvironmentData : IEnvironmentData
    {
        /// <summary>
        /// singleton
        /// singletonLock.
        /// </summary>
        private static EnvironmentData singleton = null;
        /// <summary>
        /// One lock guards both singleton creation and every lazy field. C# locks are re-entrant,
        /// which lets a getter call other getters while it holds the lock.
        /// </summary>
        private static readonly object singletonLock = new object();

        /// <summary>
        /// operatingSystem
        /// hardware
        /// fileSystem
        /// product
        /// opco
        /// language.
        /// </summary>
        private OperatingSystemData operatingSystem;
        private HardwareData hardware;
        private FileSystemData fileSystem;
        private ProductData product;
        private OpcoData opco;
        private LanguageData language;
        /// <summary>
        /// Assigned during static type initialization, before any instance exists, so the static
        /// helpers can log without one.
        /// </summary>
        private static Logger baseLogger = LoggerProvider.GetKnownLogger(KnownLoggerType.Base);

        /// <summary>
        /// GetInstance
        /// The double-checked locking idiom makes sure the singleton is only created once.
        /// </summary>
        /// <returns>EnvironmentData.</returns>
        public static EnvironmentData GetInstance()
        {
            // The unsynchronized first test avoids taking the lock on every call once the instance
            // exists. The second test, inside the lock, stops two threads that both saw null from
            // each creating an instance.
            if (singleton == null)
            {
                lock (singletonLock)
                {
                    if (singleton == null)
                    {
                        singleton = new EnvironmentData();
                    }
                }
            }

            return singleton;
        }
        
        /// <summary>
        /// Product.
        /// </summary>
        public IProductData Product
        {
            get
            {
                lock (singletonLock)
                {
                    if (this.product == null)
                    {
                        this.product = new ProductData();
                    }

                    return this.product;
                }
            }
        }

        /// <summary>
        /// Hardware.
        /// </summary>
        public IHardwareData Hardware
        {
            get
            {
                lock (singletonLock)
                {
                    if (this.hardware == null)
                    {
                        // Reading Product here may construct ProductData first, while still
                        // holding the same lock.
                        SetupType st = this.Product.Started;
                        this.hardware = new HardwareData(st);
                    }

                    return hardware;
                }
            }
        }

        /// <summary>
        /// FileSystem.
        /// </summary>
        public IFileSystemData FileSystem
        {
            get
            {
                lock (singletonLock)
                {
                    if (this.fileSystem == null)
                    {
                        // A first access can build ProductData, then HardwareData, then
                        // FileSystemData. The FileSystemData constructor creates user directories
                        // and, on a new setup, empties the temp folder.
                        this.fileSystem = new FileSystemData(this.Hardware.VF_OEMID, this.Product.Started);
                    }

                    return this.fileSystem;
                }
            }
        }

        /// <summary>
        /// Opco.
        /// </summary>
        public IOpcoData Opco
        {
            get
            {
                lock (singletonLock)
                {
                    if (this.opco == null)
                    {
                        SetupType st = this.Product.Started;
                        this.opco = new OpcoData(st);
                    }

                    return this.opco;
                }
            }
        }

        /// <summary>
        /// OperatingSystem.
        /// </summary>
        public IOperatingSystemData OperatingSystem
        {
            get
            {
                lock (singletonLock)
                {
                    if (this.operatingSystem == null)
                    {
                        this.operatingSystem = new OperatingSystemData();
                    }

                    return this.operatingSystem;
                }
            }
        }

        /// <summary>
        /// Languages.
        /// </summary>
        public ILanguageData Languages
        {
            get
            {
                lock (singletonLock)
                {
                    if (this.language == null)
                    {
                        this.language = new LanguageData();
                    }

                    return this.language;
                }
            }
        }

        /// <summary>
        /// BaseLogger
        /// </summary>
        public static Logger BaseLogger
        {
            get
            {
                return baseLogger;
            }
        }

        /// <summary>
        /// ToString.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            try
            {
                // This is only the initial capacity; the builder grows if the text is longer.
                StringBuilder sb = new StringBuilder(4000);
                sb.AppendLine(this.Product.ToString());
                sb.AppendLine(this.OperatingSystem.ToString());
                sb.AppendLine(this.Hardware.ToString());
                sb.AppendLine(this.FileSystem.ToString());
                sb.AppendLine(this.Opco.ToString());
                sb.AppendLine(this.Languages.ToString());
                return sb.ToString();
            }
            catch (Exception e)
            {
                // If any descriptor fails to build or format, the whole result becomes this error
                // text rather than a partial listing.
                return "ToString-Error: " + e.ToString();
            }
        }
    }
}
