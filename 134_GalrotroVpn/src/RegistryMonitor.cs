/*
 * Watches one registry key through WMI and, when it changes, reads a named value from that key and
 * hands the value to subscribers. The constructor turns a hive and key path into a WQL query on
 * RegistryKeyChangeEvent, or takes a ready-made query. Start opens a watcher in root\default with
 * that query and hooks OnKeyChanged, and Stop halts it. OnKeyChanged reopens the key through the
 * registry API using the stored hive, key and value name, so those fields must be set before an
 * event arrives, either by the first constructor or by the setters.
 */
using System;
using System.Diagnostics;
using System.Management;
using System.Threading;
using Galrotro.LogEngine;
using Microsoft.Win32;


namespace Galrotro.Vpn
{
    /// <summary>
    /// Carries the value OnKeyChanged read from the watched key; it is null when the named value
    /// does not exist there.
    /// </summary>
    class RegistryChangedArgs : EventArgs
    {
        public object KeyValue
        {
            get;
            internal set;
        }
        public RegistryChangedArgs() 
        {  }
    }

    /// <summary>
    /// Signature of RegistryChangedEvent; args.KeyValue holds the value read after the change.
    /// </summary>
    delegate void RegistryChangedEventHandler(object sender, RegistryChangedArgs args);

    class RegistryMonitor 
    {
        private RegistryHive hive;
        private string hiveString;
        private string regKey;
        private string subKey;

        private WqlEventQuery query = null;
        private ManagementEventWatcher watcher;

        public event RegistryChangedEventHandler RegistryChangedEvent;

        /// <summary>
        /// Builds the WQL query from the hive and key, and stores the key and value name for
        /// OnKeyChanged. The hive stored is the caller's, not the remapped one, so the later
        /// registry read uses the original hive.
        /// </summary>
        public RegistryMonitor(RegistryHive hive, string regKey, string subKey)
        {
            using (new Tracer("VPN Monitor created !"))
            {
                this.hive = hive;

                // RegistryKeyChangeEvent does not watch HKEY_CURRENT_USER or HKEY_CLASSES_ROOT: the
                // user's key under HKEY_USERS and the classes under HKEY_LOCAL_MACHINE are watched.
                string keyPrefix = string.Empty;
                // Other RegistryHive values match no case and leave hiveString null, which leaves
                // the Hive value in the query empty.
                switch (hive)
                {
                    case RegistryHive.LocalMachine:
                        hiveString = "\x27HKEY_LOCAL_MACHINE\x27";
                        break;
                    case RegistryHive.CurrentUser:
                        hiveString = "\x27HKEY_USERS\x27";
                        keyPrefix = System.Security.Principal.WindowsIdentity.GetCurrent().User.Value + "\\\\";
                        break;
                    case RegistryHive.ClassesRoot:
                        hiveString = "\x27HKEY_LOCAL_MACHINE\x27";
                        keyPrefix = "SOFTWARE\\\\Classes\\\\";
                        break;
                    case RegistryHive.CurrentConfig:
                        hiveString = "\x27HKEY_CURRENT_CONFIG\x27";
                        break;
                    case RegistryHive.Users:
                        hiveString = "\x27HKEY_USERS\x27";
                        break;
                }
                this.regKey = regKey;
                this.subKey = subKey;
                // The hex escapes are apostrophes that quote the WQL strings. Only apostrophes in
                // regKey are escaped, so its backslashes must already be doubled like those in
                // keyPrefix. A null regKey gives an empty KeyPath. Example: LocalMachine with key
                // A\\B gives Hive = 'HKEY_LOCAL_MACHINE' AND KeyPath = 'A\\B'.
                string query = "SELECT * FROM RegistryKeyChangeEvent WHERE " + "Hive = " + hiveString + " AND KeyPath = " + "\x27" + keyPrefix + (regKey ?? string.Empty).Replace("\x27", "\\\x27") + "\x27";
                this.query = new WqlEventQuery(query);
            }
        }

        /// <summary>
        /// Uses the caller's WQL query as it is. Hive, key and value name stay unset until the
        /// Hive, Key and Subkey setters supply them for OnKeyChanged.
        /// </summary>
        public RegistryMonitor(string query)
        {
            using (new Tracer("VPN Monitor created !"))
            {
                this.query = new WqlEventQuery(query);
            }
        }

        /// <summary>
        /// Changes only what OnKeyChanged reads. The query already built is not rebuilt, so the
        /// watched key stays the same.
        /// </summary>
        public RegistryHive Hive
        {
            set
            {
                this.hive = value;
            }
        }

        public string Key
        {
            set
            {
                this.regKey = value;
            }
        }


        public string Subkey
        {
            set
            {
                this.subKey = value;
            }
        }


        /// <summary>
        /// Runs for each event the watcher delivers, and only while someone is subscribed. It
        /// traces the event's properties, opens regKey under hive and raises RegistryChangedEvent
        /// with the value named subKey. No event is raised when the key cannot be opened. Any
        /// exception is traced and not rethrown.
        /// </summary>
        private void OnKeyChanged(object sender, EventArrivedEventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    if (this.RegistryChangedEvent != null)
                    {
                        foreach (PropertyData property in e.NewEvent.Properties)
                        {
                            tracer.WriteTraceLine(e.ToString());

                            if (!string.IsNullOrEmpty(property.Name) && property.Value != null)
                            {
                                tracer.WriteTraceLine(property.Name + " : " + property.Value.ToString());
                            }
                        }

                        // An empty machine name opens the local computer's base key.
                        RegistryKey baseKey = RegistryKey.OpenRemoteBaseKey(this.hive, string.Empty);
                        if (baseKey != null)
                        {
                            RegistryKey levelKey = baseKey.OpenSubKey(this.regKey);
                            if (levelKey != null)
                            {
                                RegistryChangedArgs args = new RegistryChangedArgs();
                                args.KeyValue = levelKey.GetValue(this.subKey);
                                this.RegistryChangedEvent(this, args);
                            }
                            baseKey.Close();
                        }
                    }
                }
                catch (Exception error)
                {
                    tracer.WriteErrorLine(error);
                }
            }

        }

        /// <summary>
        /// Each call builds a new watcher in root\default, the namespace that holds
        /// RegistryKeyChangeEvent, and attaches OnKeyChanged. A ManagementException raised here is
        /// traced together with the query text and is not rethrown.
        /// </summary>
        public void Start()
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    String scopePath = "\\\\.\\root\\default";
                    ManagementScope scope = new ManagementScope(scopePath);

                    watcher = new ManagementEventWatcher(scope, query);
                    watcher.EventArrived += new EventArrivedEventHandler(OnKeyChanged);
                    watcher.Start();
                    tracer.WriteTraceLine("Registry Monitor started !");
                }

                catch (ManagementException e)
                {
                    tracer.WriteErrorLine("Registry Monitor. Error message - " + e.Message);
                    tracer.WriteErrorLine(query.QueryString);
                    tracer.WriteErrorLine(e.StackTrace);
                }
            }
        }
        /// <summary>
        /// Needs Start to have run first, since watcher is only assigned there.
        /// </summary>
        public void Stop()
        {
            watcher.Stop();
        }
    }
}
