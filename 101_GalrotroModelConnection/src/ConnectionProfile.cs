/*
 * A WLAN bearer and auto-VPN flag belong to each connection profile, along with a name, selection,
 * sort and lock state. The bearer and Id are fixed at construction, and every other property is a
 * plain settable value.
 */
using System;
using Galrotro.Contracts.Common;
using Galrotro.Data;

namespace Galrotro.Model.Connection
{
    public class ConnectionProfile : IConnectionProfile, IConnectionProfileDialUpExtension
    {
       public ConnectionProfile(RankModuleType bearer)
       {
           // The bearer is set only here because its setter is private, so a profile never changes
           // bearer after it is created.
           Bearer = bearer;
           // Each instance gets a fresh Guid, so two profiles with equal names and bearers still
           // have distinct Ids.
           Id = Guid.NewGuid();
       }
        #region IConnectionProfile implementation

        public bool IsModified { get; set; }

        public string Name
        {
            get;
            set;
        }

        public bool AutoVPN
        {
            get;
            set;
        }

        public bool IsCustom
        {
            get;           
            set; 
        }

        public bool Selected
        {
            get;
            set;
        }

        public Guid Id
        {
            get;
            private set;
        }

        public RankModuleType Bearer
        {
            get;
            private set;
        }

        #endregion

        public int SortOrder
        {
            get;
            set;
        }

        public bool IsDefaultProfile
        {
            get;
            set;
        }

        public bool IsLockedProfile
        {
            get;
            set;
        }

        public string ProfilePrefix
        {
            get;
            set;
        }
    }
}
