/*
 * Keeps a singleton list of installed device access providers, read from the registry when the
 * object is first created. Each subkey under the JALNETIA key adds one JalnetiaApiProvider.
 * Callers can look providers up by name, or by name and version, and choose a current provider.
 * Setting a current provider loads it if needed and raises CurrentProviderChanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Internals.MobileDeviceAccess
{
    internal class MobileDeviceAccessProviders : IMobileDeviceAccessProviders
    {
        //-------------------------------------------------------------
        // For singleton protection
        //-------------------------------------------------------------
        private static MobileDeviceAccessProviders singleton = null;
        /// <summary>
        /// Guards creation so concurrent first callers share one instance.
        /// </summary>
        private static readonly object singletonLock = new object();

        //-------------------------------------------------------------
        // Logging
        //-------------------------------------------------------------
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.DeviceAccess, "MDP");

        //-------------------------------------------------------------
        // Data Members
        //-------------------------------------------------------------
        private readonly string registryHKLM_JalnetiaSubKey = "SOFTWARE\\Galrotro\\MISALIA\\JALNETIA";
        private readonly string registryHKLM_MISALIASubKey = "SOFTWARE\\Galrotro\\MISALIA";
        private readonly string registryJalnetiaSubKey = "JALNETIA";
        private readonly string obridexAssemblyName = "WwanCoreSdk.dll";
        /// <summary>
        /// Filled only while the constructor runs. The explicit InstalledProviders property hands
        /// out this same list.
        /// </summary>
        private List<IMobileDeviceAccessProvider> providers = null;
        private IMobileDeviceAccessProvider currentProvider = null;

        //-------------------------------------------------------------
        // Implement singleton pattern
        //-------------------------------------------------------------
		public static MobileDeviceAccessProviders GetObject()
		{
			lock (singletonLock)
			{
				if (singleton == null)
				{
					singleton = new MobileDeviceAccessProviders();
				}
				
                return singleton;
			}
		}

        //-------------------------------------------------------------
        // Constructors
        //-------------------------------------------------------------

        // Load the providers.
        private MobileDeviceAccessProviders()
        {
            this.providers = new List<IMobileDeviceAccessProvider>();
            RegistryKey key = Registry.LocalMachine;
            // OpenSubKey returns null when the key is missing, and then the setup directory entry
            // is not read.
            RegistryKey misaliaKey = key.OpenSubKey(registryHKLM_MISALIASubKey);
            if (misaliaKey != null)
                RegistryData.ReadRegistryEntry(misaliaKey.Name + ":SetupDirectory");

            // Only providers listed under the JALNETIA key are added here.
            this.GetAndAddJalnetiaProviders(key);
        }

        /// <summary>
        /// Raised from the CurrentProvider setter after a listed provider is set; with no
        /// subscribers the null-conditional call does nothing.
        /// </summary>
        internal event Action<IMobileDeviceAccessProvider> CurrentProviderChanged;
        private void FireCurrentProviderChanged(IMobileDeviceAccessProvider provider)
        {
            CurrentProviderChanged?.Invoke(provider);
        }


        private void GetAndAddObridexProvider(string binDir)
        {
            // The directory is joined by plain concatenation, so binDir must already end with a
            // path separator.
            string obridexAssemblyPath = binDir + this.obridexAssemblyName;
            if (File.Exists(obridexAssemblyPath) == false) // Check file existence.
            {
                logger.Log(TraceLevel.Warning, "No OBRIDEX provider found!");
                return;
            }
            // Added under the fixed name "Obridex", with the same registry keys as the JALNETIA
            // providers.
            IMobileDeviceAccessProvider provider = new JalnetiaApiProvider("Obridex", this.registryHKLM_MISALIASubKey, this.registryJalnetiaSubKey);

            if (provider != null) { providers.Add(provider); }
        }

        private void GetAndAddJalnetiaProviders(RegistryKey key)
        {
            try
            {
                // The parameter is replaced by the JALNETIA subkey. A null result means no
                // providers are added and the list stays empty.
                key = key.OpenSubKey(this.registryHKLM_JalnetiaSubKey);
                if (key == null)
                {
                    logger.Log(TraceLevel.Warning, "No Jalnetia providers");
                    return;
                }
                // Each subkey name under JALNETIA becomes one provider, named after that subkey.
                var providerVersion = key.GetSubKeyNames();
                foreach (var version in providerVersion)
                {
                    var providerName = version;
                    IMobileDeviceAccessProvider provider = new JalnetiaApiProvider(providerName, this.registryHKLM_MISALIASubKey,this.registryJalnetiaSubKey);
                    if (provider != null) { providers.Add(provider); }
                }
            }
            catch (Exception e)
            {
                // Any failure during enumeration is only logged. Providers added before the
                // failure stay in the list.
                logger.Log(TraceLevel.Warning, e);
            }
        }

        /// <summary>
        /// Membership means a listed provider with equal Name and Version, not necessarily the same
        /// instance.
        /// </summary>
        private bool HasProvider(IMobileDeviceAccessProvider provider)
        {
            IMobileDeviceAccessProvider foundProvider = GetProvider(provider.Name, provider.Version);
            return (foundProvider != null);
        }

        /// <summary>
        /// Linear scan that returns the first match. Name uses string.Equals, which is ordinal and
        /// case-sensitive.
        /// </summary>
        private IMobileDeviceAccessProvider GetProvider(string name, Version version)
        {
            foreach(IMobileDeviceAccessProvider provider in providers)
                if (provider.Name.Equals(name) && provider.Version.Equals(version)) return provider;
            return null;
        }

        
        IEnumerable<IMobileDeviceAccessProvider> IMobileDeviceAccessProviders.InstalledProviders
        {
            get { return providers; }
        }

        /// <summary>
        /// The setter ignores a provider that isn't listed: the current provider stays and no event
        /// is raised. Setting a listed provider again still raises the event.
        /// </summary>
        public IMobileDeviceAccessProvider CurrentProvider
        {
            get
            {
                return this.currentProvider;
            }
            set
            {
                if (this.HasProvider(value))
                {
                    if(!value.IsLoaded) value.Load();
                    currentProvider = value;
                    FireCurrentProviderChanged(currentProvider);
                }
            }
        }

        /// <summary>
        /// Matches on name only and returns the first listed provider with that name, whatever its
        /// version; null if none.
        /// </summary>
        IMobileDeviceAccessProvider IMobileDeviceAccessProviders.GetProvider(string name)
        {
            foreach (IMobileDeviceAccessProvider provider in providers)
                if (provider.Name.Equals(name)) return provider;
            return null;
        }

        IMobileDeviceAccessProvider IMobileDeviceAccessProviders.GetProvider(string name, System.Version version)
        {
            return this.GetProvider(name, version);
        }
    }
}
