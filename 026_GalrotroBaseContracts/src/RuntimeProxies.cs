/*
 * Define the value sets that the contracts exchange for setup, market-segment, OS, web-service,
 * WLAN-API and Win32 dial-up, device and Wi-Fi settings. Many members are aliases: equal values
 * compare equal, so any alias can stand for its target, but ToString or Enum.GetName on a shared
 * value may return any one of its names. Members without explicit values count up from 0, and
 * default(T) is the member worth 0.
 */
using System;

using Galrotro.Base.Contracts;

namespace Galrotro.Base.Contracts {
    /// <summary>
    /// Serializable, so values stored or sent through serialization keep their meaning only while
    /// the numbers below stay unchanged.
    /// </summary>
    [Serializable]
    public enum MarketSegmentAccess {
        Allowed = 0,
        Denied = 1,
        FirstRunOnly = 2,
        OptionsOnly = 3,
        /// <summary>
        /// None and Restricted both mean Denied (1), while All and Open mean Allowed (0), the
        /// default value.
        /// </summary>
        None = Denied,
        All = Allowed,
        FirstTime = FirstRunOnly,
        Update = OptionsOnly,
        Open = Allowed,
        Restricted = Denied,
    }

    public enum OemDeterminedMode {
        Manual = 0,
        Automatic = 1,
        Preset = Automatic,
        /// <summary>
        /// Unknown shares 0 with Manual, so an unset value reads as Manual.
        /// </summary>
        Unknown = Manual,
    }

    /// <summary>
    /// Values rise with each Windows release from WinXp (1) to AboveWin10 (7), leaving 0 for an
    /// undetected OS.
    /// </summary>
    public enum OsType {
        Unknown = 0,
        WinXp = 1,
        WinVista = 2,
        Win7 = 3,
        Win8 = 4,
        Win81 = 5,
        Win10 = 6,
        AboveWin10  = 7,
        Win2Kxp = WinXp,
    }

    /// <summary>
    /// Only NoSetup shares 0 with Standard; every other alias here resolves to Setup (1) except
    /// Update, which is Patch (2).
    /// </summary>
    public enum SetupType {
        Standard = 0,
        Setup = 1,
        Patch = 2,
        NoSetup = Standard,
        NewSetup = Setup,
        Update = Patch,
        NewBuild = Setup,
        New = Setup,
        FirstTime = Setup,
        FirstStart = Setup,
        RunTimeAssisted = Setup,
        /// <summary>
        /// Names the data accessor uses for the first start after a (normal, not updating) setup.
        /// </summary>
        First = Setup,
        /// <summary>
        /// Normal is 1, the same value as Setup, and not Standard.
        /// </summary>
        Normal = Setup,

        // Names the core uses
        FirstRun = Setup,

        // Names the application host uses
        Installed = FirstRun,

        // Names the main program (063's StartUp) uses
        Install = Setup,
    }

    /// <summary>
    /// The default value 0 is Never.
    /// </summary>
    public enum UpdateMode {
        Never = 0,
        Daily = 1,
        Weekly = 2,
        Monthly = 3,
    }

    public enum WsProtocol {
        NoSoap = 0,
        Soap11 = 1,
        Soap12 = 2,
        /// <summary>
        /// Get shares 0 with NoSoap.
        /// </summary>
        Get = NoSoap,
    }

    public enum WlanApiType {
        None = 0,
        Win7Api = 1,
        Win8Api = 2,
        Win10Api = 3,
    }

    public enum MonitorChangeType {
        Created = 0,
        Deleted = 1,
    }

    public enum Win32ApiResult {
        Other = 0,
        Success = 1,
        AlreadyExists = 2,
        NoConnection = 3,

        // Names the dial-up view (015) uses
        OK = Success,
        /// <summary>
        /// RASBASE_DIVISION is 2, the same as AlreadyExists.
        /// </summary>
        RASBASE_DIVISION = AlreadyExists,
	}

	/// <summary>
	/// Implicit values: Other 0, Disabled 1, HardwareDisabled 2.
	/// </summary>
	public enum Win32CmProb {
		Other,
		Disabled,
		HardwareDisabled,
	}

	public enum Win32Dbt {
		Other,
		DeviceNodesChanged,
		DeviceArrival,
		DeviceRemoveComplete,

        // Names the core/GUI use
        DEVNODES_CHANGED = DeviceNodesChanged,
        DEVICE_ARRIVAL = DeviceArrival,
        DEVICE_REMOVE_COMPLETE = DeviceRemoveComplete,
	}

	/// <summary>
	/// Each member is a single bit, so values combine, e.g. DeviceInterface | Present gives 10.
	/// </summary>
	[Flags]
	public enum Win32Digcf {
		AllClasses = 1,
		DeviceInterface = 2,
		Default = 4,
		Present = 8,
		Profile = 16,

        // Names the core/GUI use
        DIGCF_DEVICEINTERFACE = DeviceInterface,
        DIGCF_PRESENT = Present,
        DIGCF_PROFILE = Profile,
	}

	public enum Win32Dot11AuthAlgorithm {
		Other,
		Open,
		Shared,
		Wpa,
		WpaPsk,
		Wpa2,
		Wpa2Psk,

		// Names the core uses
		IEEE80211OpenSystem = Open,
		IEEE80211SharedKey = Shared,
		WPA = Wpa,
		WPAPSK = WpaPsk,
		RSNA = Wpa2,
		RSNAPSK = Wpa2Psk,
	}

	public enum Win32Dot11BssType {
		Other,
		Infrastructure,
		AdHoc,

		// Names the core uses
		BssTypeInfrastructure = Infrastructure,
		BssTypeIndependent = AdHoc,
	}

	public enum Win32Dot11CipherAlgorithm {
		Other,
		None,
		Wep,
		Tkip,
		Aes,

		// Names the core uses
		WEP104 = 5,
		/// <summary>
		/// The implicit values run Other 0, None 1, Wep 2, Tkip 3, Aes 4, so WEP40 is 2 and WEP104
		/// takes 5.
		/// </summary>
		WEP40 = Wep,
		CCMP = Aes,
		TKIP = Tkip,
	}

	public enum Win32FileMap {
		Other,
		Write,
		Read,
	}

	public enum Win32IfOperStatus {
		Other,
		Operational,

		// Names the core uses
		Up = Operational,
		IF_OPER_STATUS_OPERATIONAL = Operational,
	}

	public enum Win32IfType {
		Other,
		EthernetCsmacd,
	}

	public enum Win32Page {
		Other,
		ReadOnly,
		ReadWrite,
    }

    public enum Win32RasDialogResult {
        Success = 0,
        Termination = 1,
        Failure = 2,
    }

    /// <summary>
    /// All three credentials together give 7.
    /// </summary>
    [Flags]
    public enum Win32Rascm {
        UserName = 1,
        Password = 2,
        Domain = 4,
    }

    [Flags]
    public enum Win32Rascn {
        Connection = 1,
        Disconnection = 2,
    }

    public enum Win32Rasconnstate {
        Other = 0,
        Connected = 1,
        Disconnected = 2,
    }

    public enum Win32Rasdt {
        Other = 0,
        Modem = 1,
        Isdn = 2,
    }

    [Flags]
    public enum Win32Rasedflag {
        NoRename = 1,
    }

    /// <summary>
    /// Each option is a single bit, so any set of options forms a unique sum below 128.
    /// </summary>
    [Flags]
    public enum Win32Raseo {
        RemoteDefaultGateway = 1,
        ModemLights = 2,
        ShowDialingProgress = 4,
        RequirePap = 8,
        PreviewPhoneNumber = 16,
        PreviewUserPw = 32,
        UseCountryAndAreaCodes = 64,
    }

    public enum Win32Raset {
        Other = 0,
        Vpn = 1,
        Internet = 2,
    }

    public enum Win32Rasfp {
        Other = 0,
        Ppp = 1,
    }

    /// <summary>
    /// A single bit, so the only valid values are 0 and 1.
    /// </summary>
    [Flags]
    public enum Win32Rasnp {
        Ip = 1,
    }
}
