/*
 * Wraps one service object and presents it to the GUI as an IMainConnection. It exposes state
 * flags, localized names and tooltips, formatted speeds, data volume and connection time,
 * visibility and status-view settings. Most members read service.LastState and use `as` casts to
 * IRadioService, IMobileService or IWlanService to reach type-specific data, falling back to
 * empty, null, zero or None when the cast fails. The constructor subscribes to the service's
 * UpdateView and StateChanged events. It re-raises them as MainConnectionChanged and StateChanged
 * by posting through the synchronization model and logging any handler exception. Apart from the
 * selection flag, every field is set once in the constructor.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.LogEngine;
using Galrotro.Resources;

using ServiceType = Galrotro.Data.ServiceType;

#endregion

namespace Galrotro.Model.Status
{
    /// <summary>
    /// T only fixes the static type of the stored service; members reach it through IService
    /// members or runtime `as` casts, so any IService implementation can be wrapped.
    /// </summary>
    [Serializable]
    internal class MainConnection<T> : IMainConnection where T : IService
    {
        /// <summary>
        /// Compared with the integer value of a mobile service's RadioAccessTechnology in
        /// CanConnect; a match turns CanConnect off even when the state alone would allow
        /// connecting.
        /// </summary>
        private const int RadioAccessTechnologyWlan = 1024;

        /// <summary>
        /// Taken from LoggerProvider in the constructor; records exceptions from the rank-module
        /// visibility lookup and from posted event handlers.
        /// </summary>
        private readonly Logger logger;

        /// <summary>
        /// Both outgoing events are delivered through its Post method instead of being invoked
        /// directly on the thread that raised the service event.
        /// </summary>
        private readonly ISynchronizationLogicModel synchronization;

        /// <summary>
        /// Its VpnStatus is only consulted while the state is Connected or WaitForUserReconnect.
        /// </summary>
        private readonly IVpnHandler vpnHandler;

        /// <summary>
        /// Read only for SimStatus, to choose between the PUK and PIN texts in the PinRequired
        /// state.
        /// </summary>
        private readonly IL2MobileCore mobileCore;

        /// <summary>
        /// Source of profile-driven values: rank-module visibility, advanced status-view settings,
        /// the byte conversion factor for units and the SIM phone text in the invalid-SIM
        /// description.
        /// </summary>
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        #region IMainConnection Members

        /// <summary>
        /// Raised when the service reports UpdateView and when IsSelected actually changes value.
        /// </summary>
        public event Action<IMainConnection> MainConnectionChanged;

        /// <summary>
        /// Raised only when the wrapped service raises its own StateChanged.
        /// </summary>
        public event Action<IMainConnection> StateChanged;

        /// <summary>
        /// Returns the wrapped instance; the constructor rejects default(T), so for reference types
        /// this is never null.
        /// </summary>
        public IService Service
        {
            get { return service; }
        }

        public ServiceType ServiceMode
        {
            get { return service.ServiceType; }
        }

        /// <summary>
        /// Drives the tooltip texts and is the key for the rank-module visibility lookup.
        /// </summary>
        public RankModuleType BearerType
        {
            get { return service.BearerType; }
        }

        /// <summary>
        /// Non-radio services give an empty string; an inactive radio service reports 0, which
        /// formats as "0" plus the first speed unit because the scaling loop never runs for 0.
        /// </summary>
        public string UplinkSpeed
        {
            get
            {
                IRadioService rService = service as IRadioService;
                if (rService != null)
                {
                    long uplink = 0;
                    if (rService.IsActiveState)
                    {
                        uplink = service.UplinkSpeed;
                    }

                    return GetSpeedFormated(uplink);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Same shape as UplinkSpeed: non-radio gives empty, an inactive radio service formats 0,
        /// giving "0.00" plus the first transfer unit.
        /// </summary>
        public string CurrentDataTransfer
        {
            get
            {
                IRadioService rService = service as IRadioService;
                if (rService != null)
                {
                    long data = 0;
                    if (rService.IsActiveState)
                    {
                        data = rService.CurrentDataTransfer;
                    }

                    return DataTransferFormated(data);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Non-radio services give an empty string; inactive radio services show a formatted 0.
        /// </summary>
        public string DownlinkSpeed
        {
            get
            {
                IRadioService rService = service as IRadioService;
                if (rService != null)
                {
                    long downlink = 0;
                    if (rService.IsActiveState)
                    {
                        downlink = service.DownlinkSpeed;
                    }

                    return GetSpeedFormated(downlink);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// True only when the mobile network restriction allows both home and abroad (non-mobile
        /// services are never restricted) and LastState is one of five states. Unlike
        /// IsInConnectedTransition, this set includes WaitForUserRequestConnect.
        /// </summary>
        public bool IsActivated
        {
            get
            {
                IService mService = service;
                if (mService == null)
                {
                    return false;
                }

                State lastState = mService.LastState;
                return (!IsNetworkRestricted 
                  && (lastState 
                      == State.Connected 
                      || lastState 
                      == State.WaitForUserReconnect 
                      || lastState 
                      == State.WaitForUserRequestConnect 
                      || lastState 
                      == State.WaitForReconnect
                      || lastState
                       == State.Connecting));
            }
        }

        /// <summary>
        /// Routers can never be disconnected from here; otherwise the service must be Connected and
        /// not network-restricted.
        /// </summary>
        public bool CanDisconnect
        {
            get
            {   
                if(this.IsRouter) 
                {
                    return false;
                }
                
                IService mService = service;
                return mService != null 
                  && IsActivated 
                  && mService.LastState 
                  == State.Connected;
            }
        }

        /// <summary>
        /// Routers never offer connect; otherwise the state must be WaitForUserRequestConnect and
        /// the service not network-restricted.
        /// </summary>
        public bool CanConnect
        {
            get
            {
                if(this.IsRouter) 
                {
                    return false;
                }

                IService mService = service;
                bool ret = mService != null 
                            && IsActivated 
                            && mService.LastState 
                            == State.WaitForUserRequestConnect;

                // Only mobile services get the extra access-technology check; other service types
                // keep the result from the state test.
                if (ret)
                {
                    IMobileService mob = service as IMobileService;
                    if (mob != null)
                    {
                        ret = (int)mob.RadioAccessTechnology != RadioAccessTechnologyWlan;
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// Reports NotDefined instead of failing when no service is present.
        /// </summary>
        public State State
        {
            get
            {
                IService mService = service;
                return mService == null ? State.NotDefined : mService.LastState;
            }
        }

        /// <summary>
        /// CurrentDuration is treated as seconds and split into hours, minutes and seconds; for
        /// example 3725 gives 1 hour, 125 / 60 = 2 minutes and 3725 - 3600 - 120 = 5 seconds, i.e.
        /// 01:02:05. Non-radio or inactive services give a zero span.
        /// </summary>
        public TimeSpan ConnectionTime
        {
            get
            {
                IRadioService rService = service as IRadioService;
                if (rService != null && rService.IsActiveState)
                {
                    long duration = rService.CurrentDuration;

                    int hours = (int)(duration / 3600);
                    int minutes = (int)(duration % 3600 / 60);
                    int seconds = (int)duration - hours * 3600 - minutes * 60;

                    return new TimeSpan(hours, minutes, seconds);
                }

                return new TimeSpan(0);
            }
        }

        /// <summary>
        /// Resolution order: a mobile home-only or abroad-only restriction text wins over
        /// everything. Otherwise each listed state has its own text, and any remaining state shows
        /// NetworkName with a roaming suffix. The initial service.Network value survives only for
        /// Attaching on a service type other than Umts, Gsm or Wlan, and for NoSimCard on Wlan.
        /// </summary>
        public string ConnectionName
        {
            get
            {
                IMobileService mService = service as IMobileService;
                if (mService != null)
                {
                    // These are equality tests, so a restriction combining Home and Abroad matches
                    // neither and falls through to the state-based name.
                    if (mService.NetworkRestriction == Allowed.Abroad)
                    {
                        return Strings.StrAbroadOnly;
                    }
                    else if (mService.NetworkRestriction == Allowed.Home)
                    {
                        return Strings.StrHomeOnly;
                    }
                }

                ServiceType serviceType = service.ServiceType;
                string name = service.Network;
                switch (service.LastState)
                {
                    case State.Disabled:
                        name = Strings.StateDeviceDisabled;
                        break;
                    case State.Off:
                        name = Strings.StateDevicePoweringOff;
                        break;
                    case State.On:
                        name = Strings.StateDevicePoweringOn;
                        break;
                    case State.HardwareDisabled:
                        name = Strings.StateHardwareDisabled;
                        break;
                    case State.Initialization:
                        name = Strings.StateInitialization;
                        break;
                    case State.InvalidSim:
                        name = Strings.StateInvalidSim;
                        break;
                    case State.Attaching:
                        switch (serviceType)
                        {
                            case ServiceType.Umts:
                            case ServiceType.Gsm:
                                name = Strings.StateMobileDeviceDetected;
                                break;
                            case ServiceType.Wlan:
                                name = StringsResolverProxy.GetString(Strings.StateWLANDeviceDetected);
                                break;
                        }

                        break;
                    case State.NoHardware:
                        name = Strings.StateNoHardware;
                        break;
                    case State.NoNetwork:
                        name = Strings.StateNoNetwork;
                        break;
                    case State.NoSimCard:
                        // A WLAN service keeps its Network value here rather than showing a no-SIM
                        // text.
                        if (serviceType != ServiceType.Wlan)
                        {
                            name = Strings.StateNoSim;
                        }

                        break;
                    case State.PinRequired:
                        name = GetString4PinRequiredState();
                        break;
                    case State.SimBlocked:
                        name = Strings.StateSimBlocked;
                        break;
                    case State.Searching:
                        name = Strings.StateSearchForDevice;
                        break;
                    case State.SearchingForNetwork:
                        name = Strings.StateSearchingForNetwork;
                        break;
                    case State.SearchingForNetworkNetworkId:
                        // The network value is inserted into the localized format string, e.g.
                        // searching for one named network.
                        name = string.Format(Strings.StateSearchingForSpecNetwork, service.Network);
                        break;
                    case State.LinkDeviceLocked:
                        name = Strings.DeviceLockedLink;
                        break;
                    default:
                        // For example a connected, activated Umts service in roaming shows the
                        // network name, a space and the roaming identifier text; roaming is only
                        // detected through ExtendedInformation, which needs IsActivated.
                        name = service.NetworkName;
                        if (serviceType == ServiceType.Umts || serviceType == ServiceType.Gsm)
                        {
                            if (ExtendedInformation == ExtendedInformation.Roaming)
                            {
                                name = name + " " + Strings.NetworkIdentifierRoaming;
                            }
                        }

                        break;
                }

                return name;
            }
        }

        /// <summary>
        /// Reads the SIM status from mobileCore on each call; only Puk selects the PUK text, every
        /// other status shows the PIN text.
        /// </summary>
        private string GetString4PinRequiredState()
        {
            L1SimStatus simStatus = mobileCore.SimStatus;
            bool puk = simStatus == L1SimStatus.Puk;
            return puk ? Strings.StringPUKRequired : Strings.StatePinRequired;
        }

        /// <summary>
        /// Maps the service type to a localized group label; Umts switches to the web-app label
        /// when the service is a router, and unlisted types give null.
        /// </summary>
        public string ServiceTypeName
        {
            get
            {
                switch (ServiceMode)
                {
                    case ServiceType.Umts:
                        string response = Strings.MobileConnectionsStatus;
                        if(this.IsRouter)
                        {
                            response = Strings.WebApp;
                        }

                        return StringsResolverProxy.GetString(response);
                    case ServiceType.Gsm:
                        return StringsResolverProxy.GetString(Strings.WebSessions);
                    case ServiceType.Wlan:
                        return StringsResolverProxy.GetString(Strings.WLANConnections);
                    case ServiceType.Lan:
                        return StringsResolverProxy.GetString(Strings.LANConnections);
                    case ServiceType.Dialup:
                        return StringsResolverProxy.GetString(Strings.DialUpFixedLineConnection);
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// LAN services never get a description. NoHardware, NoNetwork and InvalidSim have fixed
        /// texts, the last filled with the profile's SIM phone value. Any other state gives the
        /// web-app tooltip for routers and null otherwise.
        /// </summary>
        public string StateDescription
        {
            get
            {
                if (ServiceMode == ServiceType.Lan)
                {
                    return null;
                }

                switch (service.LastState)
                {
                    case State.NoHardware:
                        return Strings.StateNoHardwareDescription;
                    case State.NoNetwork:
                        return Strings.StateNoNetworkDescription;
                    case State.InvalidSim:
                        return string.Format(Strings.InvalidSimDescription, coreGuiSeparation.OpcoProfileSimPhone);
                    default:
                        if (this.IsRouter)
                        {
                            return StringsResolverProxy.GetString(Strings.TooltipWebApp);
                        }

                        break;
                }

                return null;
            }
        }

        public bool IsConnected
        {
            get
            {
                IService mService = service;
                return mService != null 
                       && mService.LastState == State.Connected;
            }
        }

        /// <summary>
        /// Unlike IsActivated, this ignores network restriction and excludes
        /// WaitForUserRequestConnect; GetVisibility uses it for the OnlyDuringTransition setting.
        /// </summary>
        public bool IsInConnectedTransition
        {
            get
            {
                IService mService = service;
                if (mService == null)
                {
                    return false;
                }

                State lastState = mService.LastState;
                return lastState == State.WaitForReconnect 
                       || lastState == State.WaitForUserReconnect 
                       || lastState == State.Connecting 
                       || lastState == State.Connected;
            }
        }

        /// <summary>
        /// False for any service that is not an IRadioService.
        /// </summary>
        public bool HasData
        {
            get { return service is IRadioService && ((IRadioService)service).HasDataTransfer; }
        }

        /// <summary>
        /// Writes go through OnIsSelectedChanged so listeners are notified only on a real change.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }

            set { OnIsSelectedChanged(value); }
        }

        /// <summary>
        /// Stays None unless the service is activated. For Umts/Gsm, roaming takes precedence over
        /// the home-zone flag, and an encrypted WLAN gives WlanSecured. Other service types always
        /// give None.
        /// </summary>
        public ExtendedInformation ExtendedInformation
        {
            get
            {
                ExtendedInformation extInfo = ExtendedInformation.None;
                if (service != null && IsActivated)
                {
                    switch (service.ServiceType)
                    {
                        case ServiceType.Umts:
                        case ServiceType.Gsm:
                            var mService = service as IMobileService;
                            if (mService != null)
                            {
                                if (mService.Roaming)
                                {
                                    extInfo = ExtendedInformation.Roaming;
                                }
                                else if (mService.HomeZoneIndicator)
                                {
                                    extInfo = ExtendedInformation.HomeZone;
                                }
                            }

                            break;
                        case ServiceType.Wlan:
                            var wService = service as IWlanService;
                            if (wService != null && wService.Encrypted)
                            {
                                extInfo = ExtendedInformation.WlanSecured;
                            }

                            break;
                    }
                }

                return extInfo;
            }
        }

        /// <summary>
        /// Only Umts/Gsm services implementing IMobileService can report true; unlike
        /// ExtendedInformation it does not depend on IsActivated.
        /// </summary>
        public bool IsPacketSwitching
        {
            get
            {
                bool isPacket = false;

                if (service != null)
                {
                    switch (service.ServiceType)
                    {
                        case ServiceType.Umts:
                        case ServiceType.Gsm:

                            var mService = service as IMobileService;
                            if (mService != null)
                            {
                                if (mService.IsPacketSwitching)
                                {
                                    isPacket = true;
                                }
                            }

                            break;
                    }
                }

                return isPacket;
            }
        }

        /// <summary>
        /// Requires a WLAN service that is activated and marked preferred.
        /// </summary>
        public bool IsPreferred
        {
            get
            {
                IWlanService mService = service as IWlanService;
                return mService != null && IsActivated && mService.Preferred;
            }
        }

        /// <summary>
        /// Used across the class to hide connect/disconnect, return None from StatusToDisplay and
        /// swap in web-app texts.
        /// </summary>
        public bool IsRouter
        {
            get
            {
                IMobileService mService = service as IMobileService;
                return mService != null && mService.IsRouter;
            }
        }

        public bool UseDuImage4Router
        {
            get
            {
                IMobileService mService = service as IMobileService;
                return mService != null && mService.UseDuImage4Router;
            }
        }

        /// <summary>
        /// Outside Connected and WaitForUserReconnect no VPN indicator is shown, whatever the
        /// handler reports.
        /// </summary>
        public VpnIndicator VPNIndicator
        {
            get
            {
                if (State != State.Connected && State != State.WaitForUserReconnect)
                {
                    return VpnIndicator.None;
                }

                return vpnHandler.VpnStatus;
            }
        }

        /// <summary>
        /// A service that is not activated always reports None, hiding any strength the service
        /// still holds.
        /// </summary>
        public SignalStrength ConnectionStrength
        {
            get { return IsActivated ? service.Strength : SignalStrength.None; }
        }

        /// <summary>
        /// Dialup gives null, and LAN maps strength values to link-speed tooltips, with null for
        /// other values. A packet-switching mobile service gets the strength text, a new line and
        /// the packet-switched-only note. Otherwise the plain strength text is used, and unknown
        /// strength values fall back to the None text.
        /// </summary>
        public string SignalStrengthDescription
        {
            get
            {
                if (BearerType == RankModuleType.Dialup)
                {
                    return null;
                }

                if (BearerType == RankModuleType.LAN)
                {
                    switch (ConnectionStrength)
                    {
                        case SignalStrength.None:
                            return Strings.LanSpeedNoNetworkToolTip;
                        case SignalStrength.TenMbit:
                            return Strings.LanSpeedTenMbToolTip;
                        case SignalStrength.HundredMbit:
                            return Strings.LanSpeedHundredMbToolTip;
                        case SignalStrength.ThousandMbit:
                            return Strings.LanSpeedThousandMbToolTip;
                        default:
                            return null;
                    }
                }

                if (IsPacketSwitching)
                {
                    switch (ConnectionStrength)
                    {
                        case SignalStrength.None:
                            return Strings.SignalStrengthNoneToolTip + Environment.NewLine 
                                    + Strings.SignalStrenthPsnOnlyToolTip;
                        case SignalStrength.Poor:
                            return Strings.SignalStrengthPoorToolTip + Environment.NewLine 
                                    + Strings.SignalStrenthPsnOnlyToolTip;
                        case SignalStrength.Weak:
                            return Strings.SignalStrengthWeakToolTip + Environment.NewLine 
                                    + Strings.SignalStrenthPsnOnlyToolTip;
                        case SignalStrength.Strong:
                            return Strings.SignalStrengthStrongToolTip + Environment.NewLine 
                                    + Strings.SignalStrenthPsnOnlyToolTip;
                        case SignalStrength.Nice:
                            return Strings.SignalStrengthNiceToolTip + Environment.NewLine 
                                    + Strings.SignalStrenthPsnOnlyToolTip;
                        case SignalStrength.Excellent:
                            return Strings.SignalStrengthExcellentToolTip + Environment.NewLine 
                                    + Strings.SignalStrenthPsnOnlyToolTip;
                        default:
                            return Strings.SignalStrengthNoneToolTip + Environment.NewLine 
                                    + Strings.SignalStrenthPsnOnlyToolTip;
                    }
                }

                switch (ConnectionStrength)
                {
                    case SignalStrength.None:
                        return Strings.SignalStrengthNoneToolTip;
                    case SignalStrength.Poor:
                        return Strings.SignalStrengthPoorToolTip;
                    case SignalStrength.Weak:
                        return Strings.SignalStrengthWeakToolTip;
                    case SignalStrength.Strong:
                        return Strings.SignalStrengthStrongToolTip;
                    case SignalStrength.Nice:
                        return Strings.SignalStrengthNiceToolTip;
                    case SignalStrength.Excellent:
                        return Strings.SignalStrengthExcellentToolTip;
                    default:
                        return Strings.SignalStrengthNoneToolTip;
                }
            }
        }

        /// <summary>
        /// Security and WLANAndSecurity share the WLAN tooltip; any bearer not listed gives an
        /// empty string.
        /// </summary>
        public string BearerTypeDescription
        {
            get
            {
                switch (BearerType)
                {
                    case RankModuleType.LAN:
                        return StringsResolverProxy.GetString(Strings.TooltipLANSymbol);
                    case RankModuleType.WLAN:
                    case RankModuleType.Security:
                    case RankModuleType.WLANAndSecurity:
                        return StringsResolverProxy.GetString(Strings.TooltipWLANSymbol);
                    case RankModuleType.UMTSGSM:
                        return StringsResolverProxy.GetString(Strings.TooltipMobileSymbol);
                    case RankModuleType.WEBSESSIONS:
                        return StringsResolverProxy.GetString(Strings.TooltipWebSessionsSymbol);
                    case RankModuleType.Dialup:
                        return StringsResolverProxy.GetString(Strings.TooltipFixedLineDialupSymbol);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Identical to BearerTypeDescription except that an activated, encrypted WLAN-family
        /// bearer shows the padlock tooltip instead.
        /// </summary>
        public string BearerTypeDescriptionEx
        {
            get
            {
                switch (BearerType)
                {
                    case RankModuleType.LAN:
                    case RankModuleType.UMTSGSM:
                    case RankModuleType.WEBSESSIONS:
                    case RankModuleType.Dialup:
                        return BearerTypeDescription;
                    case RankModuleType.WLAN:
                    case RankModuleType.Security:
                    case RankModuleType.WLANAndSecurity:
                        if (ExtendedInformation == ExtendedInformation.WlanSecured)
                        {
                            return StringsResolverProxy.GetString(Strings.TooltipSecureWLANPadlockSymbol);
                        }

                        return BearerTypeDescription;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// True only when the profile explicitly says NotVisible; a failed or empty lookup counts
        /// as Visible, so this is then false.
        /// </summary>
        public bool IsEnableToolProhibited { get { return Visibility == L0ModuleVisibility.NotVisible; } }

        public bool IsVisible
        {
            get
            {
                return GetVisibility();
            }
        }

        /// <summary>
        /// Any visibility value other than the three handled ones leaves the result false.
        /// </summary>
        private bool GetVisibility()
        {
            bool isVisible = false;
            L0ModuleVisibility visible = Visibility;
            if (visible == L0ModuleVisibility.OnlyDuringTransition)
            {
                isVisible = IsInConnectedTransition;
            }
            else if (visible == L0ModuleVisibility.Visible)
            {
                isVisible = true;
            }
            else if (visible == L0ModuleVisibility.NotVisible)
            {
                isVisible = false;
            }

            return isVisible;
        }

        /// <summary>
        /// Queried on every read, using the service manager's current roaming flag and this bearer
        /// type. A null rank module or any exception from the lookup, which is logged, falls back
        /// to Visible.
        /// </summary>
        private L0ModuleVisibility Visibility 
        { 
            get 
            {
                try
                {
                    IL0RankModule rankModule = coreGuiSeparation.GetUserProfileRankModule(serviceManager.Roaming, BearerType);
                    if(rankModule != null)
                    {
                        return rankModule.Visible;
                    }
                }
                catch (Exception e)
                {
                    logger.Log(TraceLevel.Error, e);
                }

                return L0ModuleVisibility.Visible;
            } 
        }

        /// <summary>
        /// LAN bearers and routers get None. Everything else starts at Full, and the profile's
        /// settings for this service type OR in Indicators and/or Status. For example, indicators
        /// on and status off gives Full | Indicators.
        /// </summary>
        public ConnectionStatusDisplay StatusToDisplay
        {
            get
            {
                ConnectionStatusDisplay result = ConnectionStatusDisplay.None;

                if (BearerType == RankModuleType.LAN || IsRouter)
                {
                    return result;
                }
                
                result = ConnectionStatusDisplay.Full;
                
                bool indicators;
                bool status;
                coreGuiSeparation.OpcoProfileMiscAdvancedStatusViewSettings(
                                    service.ServiceType, out indicators, out status);

                if (indicators)
                {
                    result = result | ConnectionStatusDisplay.Indicators;
                }

                if (status)
                {
                    result = result | ConnectionStatusDisplay.Status;
                }

                return result;
            }
        }

        /// <summary>
        /// A no-op for services that are not radio services.
        /// </summary>
        public void DoChangeServiceState()
        {
            if (service is IRadioService)
            {
                ((IRadioService)service).ChangeState();
            }
        }

        /// <summary>
        /// Equal values return early so repeated assignment posts no event; the field is written
        /// before posting, so handlers read the new value.
        /// </summary>
        private void OnIsSelectedChanged(bool newValue)
        {
            if (isSelected == newValue)
            {
                return;
            }

            isSelected = newValue;
            OnConnectionChanged();
        }

        /// <summary>
        /// Checks run in order: an activated but not connected service, e.g. WaitForReconnect,
        /// gives Disconnected, and a connected service without data transfer gives
        /// ConnectedWithoutData.
        /// </summary>
        public BriefConnectionState BriefState
        {
            get
            {
                if (!IsActivated)
                {
                    return BriefConnectionState.NotActive;
                }

                if (!IsConnected)
                {
                    return BriefConnectionState.Disconnected;
                }

                if (!HasData)
                {
                    return BriefConnectionState.ConnectedWithoutData;
                }

                return BriefConnectionState.ConnectedWithDataTransfer;
            }
        }

        /// <summary>
        /// Builds a semicolon-separated diagnostic line from raw service fields and several
        /// computed properties, including ConnectionName and the restriction flag.
        /// </summary>
        public override string ToString()
        {
            return ";Mode:" 
                   + service.ServiceType 
                   + ";Network:" 
                   + service.Network 
                   + ";activated:" 
                   + IsActivated 
                   + ";restricted:" 
                   + IsNetworkRestricted 
                   + ";selected:" 
                   + IsSelected 
                   + ";connected:" 
                   + IsConnected 
                   + ";name:" 
                   + ConnectionName 
                   + ";state: " 
                   + State 
                   + ";EventData: " 
                   + service.LastEventType;
        }

        #endregion

        /// <summary>
        /// Only mutable field of the class; changed solely through OnIsSelectedChanged.
        /// </summary>
        private bool isSelected;

        private readonly T service;

        /// <summary>
        /// True for a mobile service whose restriction is anything other than exactly Home |
        /// Abroad; for example Home alone counts as restricted, which makes IsActivated false.
        /// Non-mobile services are never restricted.
        /// </summary>
        private bool IsNetworkRestricted
        {
            get
            {
                var mService = service as IMobileService;
                return mService != null && mService.NetworkRestriction != (Allowed.Home | Allowed.Abroad);
            }
        }

        /// <summary>
        /// Used here only for its Roaming flag in the visibility lookup.
        /// </summary>
        protected readonly IServiceManager serviceManager;

        /// <summary>
        /// The delegate is copied before the null check so that a concurrent unsubscribe cannot
        /// empty it between the check and the call. The callback ignores its state argument and
        /// catches and logs handler exceptions, so they do not escape into the synchronization
        /// model.
        /// </summary>
        private void OnServiceStateChanged()
        {
            Action<IMainConnection> myHandler = StateChanged;
            if (myHandler != null)
            {
                synchronization.Post(new SendOrPostCallback(state =>
                {
                    try
                    {
                        myHandler(this);
                    }
                    catch (Exception e)
                    {
                        logger.Log(TraceLevel.Error, e);
                    }
                }));
            }
        }

        /// <summary>
        /// Service view updates are forwarded unchanged as MainConnectionChanged.
        /// </summary>
        private void OnServiceUpdateView()
        {
            OnConnectionChanged();
        }

        /// <summary>
        /// Same copy-check-post pattern as OnServiceStateChanged, but for MainConnectionChanged;
        /// shared by service view updates and selection changes.
        /// </summary>
        private void OnConnectionChanged()
        {
            Action<IMainConnection> myHandler = MainConnectionChanged;
            if (myHandler != null)
            {
                synchronization.Post(new SendOrPostCallback(state =>
                {
                    try
                    {
                        myHandler(this);
                    }
                    catch (Exception e)
                    {
                        logger.Log(TraceLevel.Error, e);
                    }
                }));
            }
        }

        /// <summary>
        /// Ordered from bytes upward; DataTransferFormated picks the index, and the last entry caps
        /// the scaling.
        /// </summary>
        private static string[] transferUnits = new[]
            {
                Strings.LabelUnitB, Strings.UsagePrefVolumeKB, Strings.UsagePrefVolumeMB, Strings.UsagePrefVolumeGB
            };

        /// <summary>
        /// Divides by the profile's conversion factor while the value is strictly greater than the
        /// factor and a larger unit remains. With a factor of 1024, 5,000,000 becomes 4882.8 (index
        /// 1), then 4.77 (index 2), giving "4.77" plus the third unit. A value equal to the factor,
        /// such as 1024, stays at "1024.00" in bytes.
        /// </summary>
        private string DataTransferFormated(long dtl)
        {
            double res = dtl;

            int i = 0;
            for (double divider = coreGuiSeparation.UtilitiesByteConvertionFactor; 
                 i < transferUnits.Length - 1 && res > divider;
                 res /= divider, i++)
            {
            }

            return res.ToString("0.00") + " " + transferUnits[i];
        }

        /// <summary>
        /// Ordered from bits per second upward, indexed the same way as transferUnits.
        /// </summary>
        private static string[] speedUnits = new[]
            {
                Strings.LabelUnitBps, Strings.LabelUnitKbps, Strings.LabelUnitMbps, Strings.LabelUnitGbps
            };

        /// <summary>
        /// Scales like DataTransferFormated. One decimal is shown only when the value was scaled,
        /// is below 20 and the unit label is under six characters; otherwise a whole number is
        /// shown. With a factor of 1000, 15,300 becomes 15.3 at index 1, so it prints "15.3" when
        /// that label is short enough, else "15".
        /// </summary>
        private string GetSpeedFormated(long speed)
        {
            double res = speed;

            int i = 0;
            for (double divider = coreGuiSeparation.UtilitiesByteConvertionFactor; 
                 i < speedUnits.Length - 1 && res > divider;
                 res /= divider, i++)
            {
            }

            String pattern;
            if (i > 0 && res < 20 && speedUnits[i].Length < 6)
            {
                pattern = "0.0";
            }
            else
            {
                pattern = "0";
            }

            return res.ToString(pattern) + " " + speedUnits[i];
        }

        /// <summary>
        /// All dependencies are stored as given; only the service is validated. The service events
        /// are hooked up here, so notifications can start as soon as construction finishes.
        /// </summary>
        internal MainConnection(T service, IServiceManager serviceManager, IVpnHandler vpn, ISynchronizationLogicModel synchronization, IL2MobileCore mobileCore, IL2CoreGuiSeparation coreGuiSeparation)
        {
            // For a reference-type T this is a null check; the thrown exception names the service
            // parameter.
            if (Equals(service, default(T)))
            {
                throw new ArgumentNullException("service");
            }

            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.ModelServiceController);
            this.synchronization = synchronization;
            this.coreGuiSeparation = coreGuiSeparation;

            vpnHandler = vpn;
            this.service = service;
            this.serviceManager = serviceManager;
            // UpdateView feeds MainConnectionChanged, and the service's StateChanged feeds this
            // class's StateChanged.
            this.service.UpdateView += OnServiceUpdateView;
            this.service.StateChanged += OnServiceStateChanged;

            this.mobileCore = mobileCore;
        }
    }
}
