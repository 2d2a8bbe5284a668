/*
 * Maps a bearer type to the display name configured in the operator profile, so callers show a
 * configured label rather than the enum name. The one-way mapping reads the profile on each call
 * and keeps no state.
 */
#region Using

using System;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using Microsoft.Win32;
using Galrotro.Data;
using Galrotro.CommonDialogs;
using Galrotro.Contracts.Adapter;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Contracts.Presenter;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.BusinessLogic;
using Galrotro.Platform;
using Galrotro.SettingsManager;
using Galrotro.ReportingManager;
using Galrotro.UpdateManager;
using Galrotro.Base.Factory;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.DeviceAccess.Factory;
using Galrotro.Gui.Factory;
#endregion

namespace QUALALIA.ApplicationHost.Impl
{
    public sealed class RankModuleTypeDisplayNameConverter
    {
        public string Convert(RankModuleType rankModuleType)
        {
            // Starts empty, so any type without a case below yields an empty string instead of an
            // exception.
            var displayName = string.Empty;
            switch (rankModuleType)
            {
                case RankModuleType.Lan:
                    displayName = OpcoSettings.Profile.DisplayNames.LAN;
                    break;
                case RankModuleType.WLan:
                // Plain and preferred WLAN fall through to the same label, so the shown name does
                // not tell them apart.
                case RankModuleType.WLan_Preferred:
                    displayName = OpcoSettings.Profile.DisplayNames.WLAN;
                    break;
                case RankModuleType.Mobile:
                    displayName = OpcoSettings.Profile.DisplayNames.WWAN;
                    break;
                case RankModuleType.WebSessions:
                    displayName = OpcoSettings.Profile.DisplayNames.WebSessionsName;
                    break;
                case RankModuleType.Modem:
                    displayName = OpcoSettings.Profile.DisplayNames.DialUp;
                    break;
            }

            // For example, Modem returns the profile's DialUp name and Lan returns its LAN name.
            return displayName;
        }
    }
}
