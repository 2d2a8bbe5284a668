/*
 * Plain data class that implements both connection profile interfaces with auto-properties. Only
 * the constructor sets Bearer and Id. The class also gives setters to IsCustom and Selected, which
 * the interface leaves read-only.
 */
using System;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
    public class ConnectionProfile : IConnectionProfile, IConnectionProfileDialUpExtension
    {
        #region ctor

        public ConnectionProfile(RankModuleType bearer)
        {
            Bearer = bearer;
            // A fresh Guid is created for each instance, so profiles with equal names and bearers
            // still get distinct Ids.
            Id = Guid.NewGuid();
        }

        #endregion

        public bool IsModified { get; set; }

        public string Name { get; set; }

        public bool AutoVPN { get; set; }

        public bool IsCustom { get; set; }

        public bool Selected { get; set; }

        public Guid Id { get; private set; }

        public RankModuleType Bearer { get; private set; }

        public int SortOrder { get; set; }

        public bool IsDefaultProfile { get; set; }

        public bool IsLockedProfile { get; set; }

        public string ProfilePrefix { get; set; }
    }
}
