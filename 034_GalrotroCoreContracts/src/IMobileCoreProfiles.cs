/*
 * Declares access to mobile core profiles grouped by RankModuleType: listing, creating, removing
 * and marking profiles, sorting a list, and the device preferred type with an event for setting
 * the preferred service.
 */
using System;
using System.Collections.Generic;
using Galrotro.Data;
using Galrotro.Core.Contracts;

namespace Galrotro.Core.Contracts
{
    public interface IMobileCoreProfiles
    {
        RankModuleType DevicePreferredType { get; }

        /// <summary>
        /// Sets the device preferred service.
        /// </summary>
        event Action<RankModuleType> SetDevicePreferredService;

        IList<IMobileCoreProfile> GetProfileList(RankModuleType bearer);

        IMobileCoreProfile CreateMobileProfile(RankModuleType rankType);

        void RemoveProfile(IMobileCoreProfile coreMobileProfile);

        void SetalvoZoProfile(IMobileCoreProfile coreMobileProfile);

        /// <summary>
        /// The list is passed by ref, so an implementation may hand back a different list instance
        /// instead of only reordering the given one.
        /// </summary>
        void SortProfiles(ref List<IMobileCoreProfile> list);
    }
} // Galrotro.Core.Contracts
