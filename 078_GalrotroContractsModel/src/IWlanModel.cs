/*
 * WLAN profile contract. It exposes the system profile handler, checks a password's form with a
 * message out-parameter, raises change and profile-view events, and commits edits through
 * UpdateData.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Contracts.Common;
using Galrotro.Core.Contracts;

namespace Galrotro.Contracts.Model
{
    // Business logic for WLAN profile handling. Needs to be instantiated once.
    public interface IWlanModel
    {
        IL2WlanSystemProfileHandling SystemProfileHandling { get; }
        /// <summary>
        /// Because message is an out parameter, any implementation assigns it on every normal
        /// return, whatever the bool result.
        /// </summary>
        bool CheckPasswordFormally(WlanSystemProfile systemProfile, out string message);
        event Action<L2WlanManagerChange> Changed;
        event Action<IWlanProfileViewData> ViewProfileRequest;
        event MisaliaAction ViewEmptyProfileRequest;
        bool IsPreferred { get; set; }
        string HelpFileUrl { get; }
        bool IsStartVpnVisible { get; }
        bool UpdateData(IL2WlanSystemProfile systemProfile, bool preferred, bool autoVpn, bool newItem, bool updateProfile);
    }
}
