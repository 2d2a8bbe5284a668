namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
	enum SdkHandlingStatus
	{
		Starting,
		Started,
		Pausing,
		Paused,
		Resuming,
		Stopping,
		Stopped,
	}

	/// <summary> This Enum represents a Bool value. 
	/// </summary>
	public enum QsBool
	{
		/// <summary>
		/// True is 0 and False is 1, the reverse of the usual convention; the values must match the
		/// device's numbering.
		/// </summary>
		True	= 0,
		False	= 1
	}

	/// <summary> This enum represents the operation for a PIN code for identity verification.
	/// </summary>
	public enum PinOperationType
	{
		PinValidation,
		PinEnable,
		PinDisable,
		PinModification,
		PukUnlock
	}

	/// <summary> This enum represents a valid QuickStart PIN operational state.
	/// </summary>
	public enum QsPinOperationalState
	{
		PinDisabled = 0,
		PinEnabled	= 1
	}

	/// <summary> This enum represents if there's any pending command to be executed.
	/// </summary>
	public enum QsNewsEvent
	{
		NewSmsArrived = 0,
		UssdResponseArrived = 1,
	}

	/// <summary> This enum represents a valid QuickStart network operational bearer (RadioType 2G/3G).
	/// </summary>
	public enum QsBearerType
	{
		/// <summary>
		/// These numeric values must match the bearer codes the device sends.
		/// </summary>
		Unknown		= 0,
		GSM			= 1,
		GPRS		= 2,
		EDGE		= 3,
		WCDMA		= 4,
		HSDPA		= 5,
		HSUPA		= 6,
		HSPA		= 7,
		TD_SCDMA	= 8,
		HSPA_PLUS	= 9,
		EVDO_Rev_0	= 10,
		EVDO_Rev_A	= 11,
		EVDO_Rev_B	= 12,
	}

	/// <summary> This enum represents a valid QuickStart network operational state.
	/// </summary>
	public enum QuickStartNetworkState
	{
		/// <summary>
		/// The values must match the state numbers the device reports; the ordering runs Forbidden
		/// through Disconnected.
		/// </summary>
		Forbidden		= 0
		, Allowed		= 1
		, Registering	= 2
		, Registered	= 3
		, Connecting	= 4
		, Connected		= 5
		, Disconnecting	= 6
		, Disconnected	= 7
	}

	/// <summary> This enum represents a valid QuickStart authentication mode.
	/// </summary>
	public enum QuickStartAuthenticationMode
	{
		None	= 0
		, PAP	= 1
		, CHAP	= 2
		, SPAP	= 3
		, MSCHAP= 4
		, MSCHAPv2 = 5
	}

	/// <summary> This enum represents a valid QuickStart network radio type (2G/3G).
	/// </summary>
	public enum QuickStartNetworkType
	{
		G2	= 0
		, G3= 1
		, G4= 2
	}

	/// <summary> This enum represents a valid QuickStart device operation.
	/// </summary>
	public enum DeviceOperation
	{
		Connect						= 0
		, Disconnect				= 1
		, Reboot					= 2
		, ResetDataCounters			= 3
		, RestoreFactorySettings	= 4
	}

	/// <summary> This enum represents a valid QuickStart device type api.
	/// </summary>
	public enum ApiType
	{
		Galrotro    = 0,
		Galvorio      = 1,
	}

	/// <summary>
	/// The values are the device's raw codes, so SimState's string codes cast directly onto them.
	/// </summary>
	public enum PinOpState
	{
		Unknown	= 0,
		PinFailed = 256,
		PinDisabled = 258,
		PinValidate = 259,
	}
}

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
	/// <summary> This enum represents a valid WAN mode of operation.
	/// </summary>
	public enum ConnectionMode
	{
		Auto	= 0,
		Manual	= 1
	}
}
