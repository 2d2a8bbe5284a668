/*
 * Event data pairing a bearer module type with a list of connection profiles, both set only in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using Galrotro.Contracts.Common;
using Galrotro.Data;

namespace Galrotro.Contracts.Model
{
    public class ProfileListEventArgs : EventArgs
    {
        public RankModuleType Bearer { get; private set; }
        public List<IConnectionProfile> Profiles { get; private set; }

        public ProfileListEventArgs(RankModuleType bearer, List<IConnectionProfile> profiles)
        {
            Bearer = bearer;
            // Keeps the caller's list reference, so later changes to that list show through
            // Profiles.
            Profiles = profiles;
        }
    }
}
