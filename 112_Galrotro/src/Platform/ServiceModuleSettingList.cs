/*
 * Merges service module settings by service type. Adding a type that is already in the list copies
 * its two display flags onto the existing entry rather than appending a second one.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Data;

namespace Galrotro.Platform
{
    public class ServiceModuleSettingList : List<ServiceModuleSetting>
    {
        /// <summary>
        /// The scan updates the first entry with the same ServiceType in place. Only ShowThroughput
        /// and ShowVolume are copied from the passed object, and that object is then discarded.
        /// </summary>
        public void Add(ServiceModuleSetting setting)
        {
            foreach (ServiceModuleSetting moduleSetting in this)
            {
                if (moduleSetting.ServiceType == setting.ServiceType)
                {
                    moduleSetting.ShowThroughput = setting.ShowThroughput;
                    moduleSetting.ShowVolume = setting.ShowVolume;
                    return;
                }
            }
            base.Add(setting);
        }

    }
}
