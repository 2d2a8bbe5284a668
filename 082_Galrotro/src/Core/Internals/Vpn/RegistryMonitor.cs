/*
 * Watches one registry key through a WMI RegistryKeyChangeEvent subscription and, on each change,
 * reads one named value from that key and hands it to RegistryChangedEvent subscribers. The
 * constructor turns the hive into the WMI hive name and key path and builds the WQL query. Start
 * creates the watcher in the local root\default namespace and attaches OnKeyChanged, and Stop
 * halts it. Stop depends on the watcher that only Start creates, so Start must run first. Change
 * notifications arrive asynchronously from WMI, so subscribers are called from the watcher rather
 * than from the thread that called Start.
 */
namespace Galrotro.Core.Internals.Vpn
{
    using Microsoft.Win32;
    using System;
    using System.Management;

    using Galrotro.LogEngine;

    /// <summary>
    /// Carries the value read after a change. KeyValue is null when the key no longer has a value
    /// with the watched name.
    /// </summary>
    internal class RegistryChangedArgs : EventArgs
    {
        internal object KeyValue { get; set; }
    }

    internal class RegistryMonitor
    {
        /// <summary>
        /// regKey is the key path inside the hive and subKey is the name of the value that gets
        /// read, not a child key. The WMI prefixes are written with doubled backslashes, as WQL
        /// string literals require.
        /// </summary>
        internal RegistryMonitor(RegistryHive hive, string regKey, string subKey) 
        {
            using (new Tracer("VPN Monitor created !"))
            {
                this.hive = hive;
                // Any other hive value leaves hiveString null, so the query would carry an empty
                // Hive clause and Start would log the resulting ManagementException.
                // RegistryKeyChangeEvent does not watch HKEY_CLASSES_ROOT or HKEY_CURRENT_USER: the
                // classes under HKEY_LOCAL_MACHINE and the user's key under HKEY_USERS are watched.
                string keyPrefix = string.Empty;
                switch (this.hive)
                {
                    case RegistryHive.ClassesRoot:
                        this.hiveString = "'HKEY_LOCAL_MACHINE'";
                        keyPrefix = "SOFTWARE\\\\Classes\\\\";
                        break;
                    case RegistryHive.CurrentConfig:
                        this.hiveString = "'HKEY_CURRENT_CONFIG'";
                        break;
                    case RegistryHive.CurrentUser:
                        this.hiveString = "'HKEY_USERS'";
                        keyPrefix = System.Security.Principal.WindowsIdentity.GetCurrent().User.Value + "\\\\";
                        break;
                    case RegistryHive.LocalMachine:
                        this.hiveString = "'HKEY_LOCAL_MACHINE'";
                        break;
                    case RegistryHive.Users:
                        this.hiveString = "'HKEY_USERS'";
                        break;
                }

                this.regKey = regKey;
                this.subKey = subKey;
                // For LocalMachine and a regKey of SOFTWARE\\X, the query becomes SELECT * FROM
                // RegistryKeyChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE' AND KeyPath =
                // 'SOFTWARE\\X'.
                string queryString = "SELECT * FROM RegistryKeyChangeEvent " +
                                     "WHERE Hive = " + hiveString +
                                     " AND " + "KeyPath = '" + keyPrefix + regKey + "'";
                this.query = new WqlEventQuery(queryString);
            }
        }

        internal event RegistryChangedEventHandler RegistryChangedEvent;

        private RegistryHive hive;
        private string hiveString;
        private string regKey;
        private string subKey;
        private WqlEventQuery query;
        private ManagementEventWatcher watcher;

        /// <summary>
        /// Does nothing without subscribers. It traces the WMI event's properties, reopens the
        /// watched key and raises the event with the current value of subKey. If the key is gone,
        /// OpenSubKey yields null and no event is raised. Any exception is traced here and does not
        /// reach WMI.
        /// </summary>
        private void OnKeyChanged(object sender, EventArrivedEventArgs e) 
        {
            using (Tracer m = new Tracer()) 
            {
                try
                {
                    if (this.RegistryChangedEvent == null) 
                    {
                        return;
                    }

                    foreach (PropertyData pd in e.NewEvent.Properties) 
                    {
                        // The whole event text is traced once per property, ahead of that
                        // property's name and value.
                        m.WriteTraceLine(e.ToString());
                        if (!string.IsNullOrEmpty(pd.Name) && pd.Value != null) 
                        {
                            m.WriteTraceLine(pd.Name + " : " + pd.Value);
                        }
                    }
                    // The key is reopened through this.hive, not hiveString. ClassesRoot and
                    // CurrentUser are therefore read through their own base keys, while WMI
                    // watches their HKEY_LOCAL_MACHINE and HKEY_USERS locations.
                    using (RegistryKey baseKey = RegistryKey.OpenBaseKey(this.hive, RegistryView.Default)) 
                    {
                        if (baseKey == null) 
                        {
                            return;
                        }

                        using (RegistryKey key = baseKey.OpenSubKey(this.regKey)) 
                        {
                            if (null != key) 
                            {
                                RegistryChangedArgs args = new RegistryChangedArgs();
                                args.KeyValue = key.GetValue(this.subKey);
                                this.RegistryChangedEvent(this, args);
                            }
                        }
                    }
                }
                catch (Exception ex) { m.WriteErrorLine(ex); }
            }
        }

        /// <summary>
        /// Each call builds a new watcher and overwrites the field. Only ManagementException is
        /// caught, and it is logged with the query text so a rejected query can be seen. Other
        /// exceptions propagate to the caller.
        /// </summary>
        internal void Start() 
        {
            using (Tracer m = new Tracer()) 
            {
                try
                {
                    string path = "\\\\.\\root\\default";
                    ManagementScope scope  = new ManagementScope(path);
                    this.watcher = new ManagementEventWatcher(scope, this.query);
                    this.watcher.EventArrived += new EventArrivedEventHandler(this.OnKeyChanged);
                    this.watcher.Start();
                    m.WriteTraceLine("Registry Monitor started !");
                }
                catch (ManagementException ex)
                {
                    m.WriteErrorLine("Registry Monitor" + ". " + "Error message - " + ex.Message);
                    m.WriteErrorLine(this.query.QueryString);
                    m.WriteErrorLine(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Requires a prior Start, which is where the watcher is assigned.
        /// </summary>
        internal void Stop() 
        {
            this.watcher.Stop();
        }
    }
}
