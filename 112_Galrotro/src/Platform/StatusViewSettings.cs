/*
 * Holds per-service display settings for the status view, serialised as a ServiceModules array of
 * ServiceModule items. The constructor seeds entries for Console, GPRS, Edge and HSDPA. Both
 * indexers look up an entry by service type; the string one parses the enum name first.
 */
using System;
using System.Xml.Serialization;
using Galrotro.Data;

namespace Galrotro.Platform
{
  [Serializable]
  public class StatusViewSettings
  {
    [XmlArray( "ServiceModules" )]
    [XmlArrayItem( "ServiceModule", typeof( ServiceModuleSetting ) )]
    public ServiceModuleSettingList ServiceModuleSettings { get; set; }

    /// <summary>
    /// Returns the first entry with the given type, or null if none exists. Throws if
    /// ServiceModuleSettings has been set to null.
    /// </summary>
    public ServiceModuleSetting this[ServiceType serviceType]
    {
      get
      {
        foreach (ServiceModuleSetting setting in ServiceModuleSettings)
        {
          if (setting.ServiceType == serviceType)
          {
            return setting;
          }
        }
        return null;
      }
    }

    public ServiceModuleSetting this[string serviceTypeName]
    {
      get
      {
        // This Enum.Parse overload is case-sensitive and throws ArgumentException for any name
        // that is not a ServiceType member.
        ServiceType serviceType = (ServiceType)Enum.Parse(typeof(ServiceType), serviceTypeName);
        return this[serviceType];
      }
    }

    public StatusViewSettings()
    {
      ServiceModuleSettings = new ServiceModuleSettingList();
      ServiceModuleSettings.Add( new ServiceModuleSetting { ServiceType = ServiceType.Console } );
      ServiceModuleSettings.Add( new ServiceModuleSetting { ServiceType = ServiceType.GPRS } );
      ServiceModuleSettings.Add( new ServiceModuleSetting { ServiceType = ServiceType.Edge } );
      ServiceModuleSettings.Add( new ServiceModuleSetting { ServiceType = ServiceType.HSDPA } );

    }

    public override string ToString()
    {
      // The list part relies on the list's own ToString, which ServiceModuleSettingList does not
      // override.
      return " StatusViewSettings " + ServiceModuleSettings;
    }
  }
}
