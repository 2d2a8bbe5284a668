/*
 * Drives WLAN profile handling: viewing networks, creating, editing and deleting profiles by name,
 * and creating a profile and connecting. Events tell subscribers to refresh profile lists or to
 * make or break a connection. IConnectionProfile is aliased to the Common type, so it resolves
 * there.
 */
using System;
using System.Collections.Generic;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using IConnectionProfile = Galrotro.Gui.Interfaces.Common.IConnectionProfile;

namespace Galrotro.Gui.Interfaces.Model
{
    public interface IWlanLogicModel
    {
        event Action ProfileListsShouldBeUpdated;

        event Action<string> ConnectionShouldBeEstablished;

        event Action ConnectionShouldBeBroken;

        void ViewAvailableNetworks();

        void CreateNewProfile();

        void EditExistingProfile(string profileName);

        void DeleteProfile(string profileName);

        /// <summary>
        /// Takes two caller-owned lists instead of returning results, so the caller creates and
        /// holds both collections.
        /// </summary>
        void GetConnectionProfiles(IList<IConnectionProfile> preferredProfiles, IList<IConnectionProfile> otherProfiles);

        void StartProgressBar(string profileName);

        void CreateProfileAndConnect(IL2WlanConnection connection);
    }
}
