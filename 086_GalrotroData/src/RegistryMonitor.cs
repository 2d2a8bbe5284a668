/*
 * Watches one registry key through WMI and raises RegistryChangedEvent with a value read from that
 * key whenever it changes. The constructor either builds a WQL query on RegistryKeyChangeEvent
 * from a hive and key path, or takes a ready-made query. Start creates the watcher and subscribes
 * OnKeyChanged, and Stop halts it. On each event the handler opens the hive and key stored in the
 * fields and reads the value named by subKey.
 */
using System;
using System.Management;
using Microsoft.Win32;
using Galrotro.LogEngine;

namespace Galrotro.Data 
{
  public class RegistryMonitor
  {
    private RegistryHive hive;
    private string hiveString;
    private string regKey;
    private string subKey;
    private WqlEventQuery query;
    private ManagementEventWatcher watcher;

    public event RegistryChangedEventHandler RegistryChangedEvent;

    /// <summary>
    /// Builds the query once. The Hive, Key and Subkey setters below change only what OnKeyChanged
    /// reads, not what is watched.
    /// </summary>
    public RegistryMonitor(RegistryHive hive, string regKey, string subKey) {

      using (Tracer tracer = new Tracer("VPN Monitor created !")) {
      
        this.hive = hive;

        // A hive not listed leaves hiveString null and gives a WHERE clause with nothing after
        // "Hive =". RegistryKeyChangeEvent does not watch HKEY_CURRENT_USER or HKEY_CLASSES_ROOT:
        // the user's key under HKEY_USERS and the classes under HKEY_LOCAL_MACHINE are watched.
        string keyPrefix = String.Empty;
        switch (hive) {
          case RegistryHive.LocalMachine:
            hiveString = "'HKEY_LOCAL_MACHINE'";
            break;
          case RegistryHive.CurrentUser:
            hiveString = "'HKEY_USERS'";
            keyPrefix = System.Security.Principal.WindowsIdentity.GetCurrent().User.Value + "\\\\";
            break;
          case RegistryHive.ClassesRoot:
            hiveString = "'HKEY_LOCAL_MACHINE'";
            keyPrefix = "SOFTWARE\\\\Classes\\\\";
            break;
          case RegistryHive.CurrentConfig:
            hiveString = "'HKEY_CURRENT_CONFIG'";
            break;
          case RegistryHive.Users:
            hiveString = "'HKEY_USERS'";
            break;
        }

        this.regKey = regKey;
        this.subKey = subKey;

        // Single quotes in the key are backslash-escaped so they cannot end the WQL string
        // literal. A null key gives an empty KeyPath.
        string keyPath = regKey == null ? null : regKey.Replace("'", "\\'");
        string queryString = "SELECT * FROM RegistryKeyChangeEvent WHERE Hive = " + hiveString+
                                  " AND KeyPath = '" + keyPrefix + keyPath + "'";
        query = new WqlEventQuery(queryString);
      }
    }

    /// <summary>
    /// Leaves hive, regKey and subKey unset. Without setting them through the properties,
    /// OnKeyChanged has no key to read.
    /// </summary>
    public RegistryMonitor(string query) {

      using (Tracer tracer = new Tracer("VPN Monitor created !")) {
        this.query = new WqlEventQuery(query);
      }
    }

    #region Properties
      
    public RegistryHive Hive {
      set { 
        hive = value;
      }
    }

    public string Key {
      set {
        regKey = value;
      }
    }

    public string Subkey {
      set {
        subKey = value;
      }
    }
    #endregion

    #region Event Handling methods

    private void OnKeyChanged(object sender, EventArrivedEventArgs e) {
      
      using (Tracer tracer = new Tracer()) {
        try {
          // With no subscribers the event is ignored and the registry read is skipped.
          if (RegistryChangedEvent == null) {
            return;
          }
          foreach (PropertyData pd in e.NewEvent.Properties) {
            tracer.WriteTraceLine(e.ToString(), new object[0]);
            if (!String.IsNullOrEmpty(pd.Name) && pd.Value != null) {
              tracer.WriteTraceLine(pd.Name + " : " + pd.Value, new object[0]);
            }
          }
          // read registry
          RegistryKey rk = RegistryKey.OpenRemoteBaseKey(hive, String.Empty);
          if (rk != null) {
            RegistryKey regKey = rk.OpenSubKey(this.regKey);
            if (regKey != null) {
              RegistryChangedArgs args = new RegistryChangedArgs();
              // The event carries the value's current contents, or null if no value named subKey
              // exists. No old value is passed.
              args.KeyValue = regKey.GetValue(subKey);
              RegistryChangedEvent(this, args);
            }
          }
        } catch (Exception ex) {
          tracer.WriteErrorLine(ex);
        }
      }
    } // OnKeyChanged
    #endregion Event Handling methods

    public void Start() {
      using (Tracer tracer = new Tracer()) {
        try {
          // RegistryKeyChangeEvent lives in the root\default WMI namespace of the local machine.
          string scope = @"\\.\root\default";
          ManagementScope managementScope = new ManagementScope(scope);
          watcher = new ManagementEventWatcher(managementScope, query);
          // The handler is attached before Start, so an event arriving right after starting is not
          // missed.
          watcher.EventArrived += new EventArrivedEventHandler(OnKeyChanged);
          watcher.Start();
          tracer.WriteTraceLine("Registry Monitor started !", new object[0]);
        } catch (ManagementException e) {
          tracer.WriteErrorLine("Registry Monitor. Error message - " + e.Message, new object[0]);
          tracer.WriteErrorLine(query.QueryString, new object[0]);
          tracer.WriteErrorLine(e.StackTrace, new object[0]);
        }
      }
    }

    public void Stop() {
      // Needs a prior Start call, which assigns watcher.
      watcher.Stop();
    }
  }

  public class RegistryChangedArgs : EventArgs
  {
    /// <summary>
    /// Settable only within the assembly. OnKeyChanged fills it before raising the event.
    /// </summary>
    public Object KeyValue { get; internal set; }
  }
}
