using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using static Galrotro.SettingsManager.Settings;

namespace Galrotro.DataAccessor
{
    /// <summary>
    /// EnvironmentManager
    /// </summary>
    /// <remarks>This call manages the environment check</remarks>
    internal class EnvironmentManager:IEnvironmentManager
    {
        /// <summary>
        /// Private so no outside code can take this lock.
        /// </summary>
        private static readonly object singletonLock = new object();
        private static EnvironmentManager singleton = null;

        /// <summary>
        /// Gets the Environment Manager Object
        /// </summary>
        /// <returns>
        /// <list type="EnvironmentManager">
        /// <item>
        /// <description>EnvironmentManager</description>
        /// </item>
        /// </list>
        /// </returns>
        /// <example>
        /// <code>
        /// using Galrotro.Base.Contracts;
        ///
        /// public void Main()
        /// {
        /// EnvironmentManager enviromentManager = EnvironmentManager.GetObject();
        /// IList&lt;INetworkAdapterSetting&gt; settings = new List&lt;INetworkAdapterSetting&gt;();
        /// enviromentManager.GetNetworkAdapterSettings(settings);
        /// }
        /// </code>
        /// </example>
        public static EnvironmentManager GetObject()
        {
            // The null check and the creation both sit inside the lock, so threads calling at the
            // same time always get the same single instance and never build a second one.
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new EnvironmentManager();
                }

                return singleton;
            }
        }

        #region IEnvironmentManager Members
        public void GetNetworkAdapterSettings(IList<INetworkAdapterSetting> networkAdapterSettings)
        {
            // The caller creates and owns the list; this method returns nothing and leaves the
            // settings component to fill it.
            GetSettings.GetAdapterInfoList(networkAdapterSettings);
        }
        #endregion
    }
}
