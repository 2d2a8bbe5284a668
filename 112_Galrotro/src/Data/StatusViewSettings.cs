/*
 * Holds the per-service module settings for the status view and finds them by service type, either
 * as an enum value or as its name. The constructor seeds one entry each for ProfileData,
 * ConnectionAssistant, SMSManager and SleepHistory. The list is serialized as a ServiceModules
 * array of ServiceModule items.
 */
using System;
using System.Collections.Generic;
using Galrotro.LogEngine;
using System.Xml.Serialization;
using Galrotro.Data;

namespace Galrotro.Data
{
    [Serializable]
    public class StatusViewSettings
    {
        private ServiceModuleSettingList serviceModules;
        /// <summary>
        /// List of service modules
        /// </summary>
        [XmlArray("ServiceModules")]
        [XmlArrayItem("ServiceModule", typeof(ServiceModuleSetting))]
        public ServiceModuleSettingList ServiceModuleSettings
        {
            get { return serviceModules; }
            set { serviceModules = value; }
        }


        /// <summary>
        /// return ServiceModuleSetting for ServiceType
        /// </summary>
        /// <param name="serviceType"></param>
        /// <returns></returns>
        public ServiceModuleSetting this[ServiceType serviceType]
        {
            get
            {                
                foreach (ServiceModuleSetting s in ServiceModuleSettings)
                {
                    if (s.ServiceType == serviceType)
                    {
                        return s;
                    }
                }
                return null;
            }
        }

        public ServiceModuleSetting this[string serviceTypeName]
        {
            get
            {
                // Enum.Parse matches the name case-sensitively and throws for a name that is not a
                // ServiceType member, rather than returning null.
                ServiceType serviceType = (ServiceType)Enum.Parse(typeof(ServiceType), serviceTypeName);
                return (this[serviceType]);
            }
        }
        /// <summary>
        /// The four default modules are added in this order, which is also the order the type
        /// indexer searches them.
        /// </summary>
        public StatusViewSettings()
        {
            ServiceModuleSettings = new ServiceModuleSettingList();
            ServiceModuleSettings.Add(new ServiceModuleSetting() { ServiceType = Galrotro.Data.ServiceType.ProfileData });
            ServiceModuleSettings.Add(new ServiceModuleSetting() { ServiceType = Galrotro.Data.ServiceType.ConnectionAssistant });
            ServiceModuleSettings.Add(new ServiceModuleSetting() { ServiceType = Galrotro.Data.ServiceType.SMSManager });
            ServiceModuleSettings.Add(new ServiceModuleSetting() { ServiceType = Galrotro.Data.ServiceType.SleepHistory });
        }

        public override string ToString()
        {
            return " StatusViewSettings " + ServiceModuleSettings;
            
        }

    }
}
