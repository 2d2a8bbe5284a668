/*
 * Declares managed views of COM interfaces so .NET code can drive a native object model of
 * connections, device services, contexts and profiles, and receive its callbacks. Request-style
 * methods such as Connect, SetCommand or SetProvisionedContext return at once with an out
 * requestID, and the request-carrying methods on the *Events interfaces report a requestID
 * together with a status. Event interfaces are implemented by managed sinks and attached by
 * querying the native object for IConnectionPointContainer, calling FindConnectionPoint with the
 * event IID and then Advise, whose cookie is later given to Unadvise. Every interface is
 * IUnknown-based, so calls bind by vtable slot and member order in each declaration is part of the
 * contract. No member uses PreserveSig, so a failing HRESULT from any call surfaces as an
 * exception.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MbnApi
{
	/// <summary>
	/// Each operation returns only a requestID, which identifies the request the call started.
	/// Members must keep this order, since the runtime calls them by vtable slot in declaration
	/// order.
	/// </summary>
	[ComImport, Guid("B3BB9A71-DC70-4BE9-A4DA-7886AE8B191B"), TypeLibType((short)384), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
	public interface IMbnDeviceService
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void QuerySupportedCommands(out uint requestID);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void OpenCommandSession(out uint requestID);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void CloseCommandSession(out uint requestID);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SetCommand([In] uint commandID, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] Array deviceServiceData, out uint requestID);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void QueryCommand([In] uint commandID, [In][MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] Array deviceServiceData, out uint requestID);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void OpenDataSession(out uint requestID);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void CloseDataSession(out uint requestID);

		/// <summary>
		/// Takes the same byte SAFEARRAY form as SetCommand and QueryCommand, but no command ID.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void WriteData([In] [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] Array deviceServiceData, out uint requestID);

		/// <summary>
		/// The returned BSTR is copied into a managed string and freed by the marshaler, so the
		/// caller has nothing to release.
		/// </summary>
		[DispId(8224)]
		string InterfaceID
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(8225)]
		string DeviceServiceID
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// Exposed as a raw int, not a bool; the value is passed through unconverted.
		/// </summary>
		[DispId(8226)]
		int IsCommandSessionOpen
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}

		[DispId(8227)]
		int IsDataSessionOpen
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			get;
		}
	}

	/// <summary>
	/// Sink interface: a managed class implements it and is registered through the connection point
	/// for this IID. The affected interface is named by its InterfaceID string.
	/// </summary>
	[ComImport, Guid("5D3FF196-89EE-49D8-8B60-33FFDDFFC58D"), TypeLibType((short)384), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
	public interface IMbnDeviceServiceStateEvents
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void OnSessionsStateChange([In] [MarshalAs(UnmanagedType.BStr)] string InterfaceID, [In] MBN_DEVICE_SERVICE_SESSIONS_STATE stateChange);
	}

	/// <summary>
	/// Connect and Disconnect start requests and return a requestID, while GetConnectionState,
	/// GetVoiceCallState and GetActivationNetworkError return current values directly from the
	/// call.
	/// </summary>
	[ComImport, Guid("DCBBBAB6-200D-4BBB-AAEE-338E368AF6FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)384), ComVisible(true)]
	public interface IMbnConnection
	{
		[DispId(5135)]
		string ConnectionID
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(5377)]
		string InterfaceID
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// strProfile is marshaled as a null-terminated UTF-16 string for the duration of the call
		/// only. The requestID returned here can be matched to the one OnConnectComplete receives.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Connect([In] MBN_CONNECTION_MODE connectionMode, [In][MarshalAs(UnmanagedType.LPWStr)] string strProfile, out uint requestID);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Disconnect(out uint requestID);

		/// <summary>
		/// Both results come back through out parameters; ProfileName arrives as a BSTR that the
		/// marshaler converts and frees.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetConnectionState(out MBN_ACTIVATION_STATE ConnectionState, [MarshalAs(UnmanagedType.BStr)] out string ProfileName);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		MBN_VOICE_CALL_STATE GetVoiceCallState();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		uint GetActivationNetworkError();
	}

	/// <summary>
	/// OnConnectComplete and OnDisconnectComplete pass status as a raw HRESULT int
	/// (UnmanagedType.Error), so a failed request shows up as a negative value inside the callback,
	/// not as an exception. The connection the event concerns is passed in.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)384), Guid("DCBBBAB6-200E-4BBB-AAEE-338E368AF6FA"), ComVisible(true)]
	public interface IMbnConnectionEvents
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void OnConnectComplete([In] [MarshalAs(UnmanagedType.Interface)] IMbnConnection newConnection, [In] uint requestID, [In] [MarshalAs(UnmanagedType.Error)] int status);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void OnDisconnectComplete([In] [MarshalAs(UnmanagedType.Interface)] IMbnConnection newConnection, [In] uint requestID, [In] [MarshalAs(UnmanagedType.Error)] int status);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void OnConnectStateChange([In] [MarshalAs(UnmanagedType.Interface)] IMbnConnection newConnection);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void OnVoiceCallStateChange([In] [MarshalAs(UnmanagedType.Interface)] IMbnConnection newConnection);
	}

	[ComImport, Guid("DCBBBAB6-201D-4BBB-AAEE-338E368AF6FA"), TypeLibType((short)384), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
	public interface IMbnConnectionManager
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Interface)]
		IMbnConnection GetConnection([In] [MarshalAs(UnmanagedType.LPWStr)] string ConnectionID);

		/// <summary>
		/// The result is a SAFEARRAY of IUnknown pointers; each element has to be cast to
		/// IMbnConnection, which performs a QueryInterface.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN, SafeArrayUserDefinedSubType = typeof(IMbnConnection))]
		Array GetConnections();
	}

	[ComImport, Guid("DCBBBAB6-201E-4BBB-AAEE-338E368AF6FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)384), ComVisible(true)]
	public interface IMbnConnectionManagerEvents
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void OnConnectionArrival([In] [MarshalAs(UnmanagedType.Interface)] IMbnConnection newConnection);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void OnConnectionRemoval([In] [MarshalAs(UnmanagedType.Interface)] IMbnConnection oldConnection);
	}

	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)384), Guid("DCBBBAB6-200B-4BBB-AAEE-338E368AF6FA"), ComVisible(true)]
	public interface IMbnConnectionContext
	{
		/// <summary>
		/// Elements arrive as MBN_CONTEXT records marshaled from a VT_RECORD SAFEARRAY.
		/// SetProvisionedContext takes one such record plus a providerID and returns a requestID.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD, SafeArrayUserDefinedSubType = typeof(MBN_CONTEXT))]
		Array GetProvisionedContexts();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void SetProvisionedContext([In] MBN_CONTEXT provisionedContexts, [In] [MarshalAs(UnmanagedType.LPWStr)] string providerID, out uint requestID);
	}

	/// <summary>
	/// OnSetProvisionedContextComplete receives a requestID and an HRESULT status as an int;
	/// OnProvisionedContextListChange carries only the interface.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)384), Guid("DCBBBAB6-200C-4BBB-AAEE-338E368AF6FA"), ComVisible(true)]
	public interface IMbnConnectionContextEvents
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void OnProvisionedContextListChange([In] [MarshalAs(UnmanagedType.Interface)] IMbnConnectionContext newInterface);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void OnSetProvisionedContextComplete([In] [MarshalAs(UnmanagedType.Interface)] IMbnConnectionContext newInterface, [In] uint requestID, [In] [MarshalAs(UnmanagedType.Error)] int status);
	}

	/// <summary>
	/// Profile lookups take the IMbnInterface whose profiles are wanted. CreateConnectionProfile
	/// takes the profile as an XML string.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("DCBBBAB6-200F-4BBB-AAEE-338E368AF6FA"), TypeLibType((short)384), ComVisible(true)]
	public interface IMbnConnectionProfileManager
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UNKNOWN, SafeArrayUserDefinedSubType = typeof(IMbnConnectionProfile))]
		Array GetConnectionProfiles([In] [MarshalAs(UnmanagedType.Interface)] IMbnInterface mbnInterface);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Interface)]
		IMbnConnectionProfile GetConnectionProfile([In] [MarshalAs(UnmanagedType.Interface)] IMbnInterface mbnInterface, [In] [MarshalAs(UnmanagedType.LPWStr)] string ProfileName);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void CreateConnectionProfile([In] [MarshalAs(UnmanagedType.LPWStr)] string xmlProfile);
	}

	/// <summary>
	/// Sink for profile arrival and removal; it is registered through a connection point like the
	/// other *Events interfaces.
	/// </summary>
	[ComImport, Guid("DCBBBAB6-201F-4BBB-AAEE-338E368AF6FA"), TypeLibType((short)384), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
	public interface IMbnConnectionProfileManagerEvents
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void OnConnectionProfileArrival([In] [MarshalAs(UnmanagedType.Interface)] IMbnConnectionProfile newConnectionProfile);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void OnConnectionProfileRemoval([In] [MarshalAs(UnmanagedType.Interface)] IMbnConnectionProfile oldConnectionProfile);
	}

	/// <summary>
	/// GetProfileXmlData returns the profile as a BSTR; UpdateProfile takes a replacement string,
	/// and Delete takes no arguments.
	/// </summary>
	[ComImport, TypeLibType((short)384), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("DCBBBAB6-2010-4BBB-AAEE-338E368AF6FA"), ComVisible(true)]
	public interface IMbnConnectionProfile
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)]
		string GetProfileXmlData();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void UpdateProfile([In] [MarshalAs(UnmanagedType.LPWStr)] string strProfile);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Delete();
	}

	[ComImport, Guid("DCBBBAB6-2011-4BBB-AAEE-338E368AF6FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType((short)384), ComVisible(true)]
	public interface IMbnConnectionProfileEvents
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void OnProfileUpdate([In] [MarshalAs(UnmanagedType.Interface)] IMbnConnectionProfile newProfile);
	}

	/// <summary>
	/// COM enumerator over the sinks advised on a connection point. RemoteNext returns an entry and
	/// the fetched count, Skip moves ahead, Reset restarts, and Clone yields a second enumerator.
	/// </summary>
	[ComImport, Guid("B196B287-BAB4-101A-B69C-00AA00341D07"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IEnumConnections
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void RemoteNext([In] uint cConnections, out tagCONNECTDATA rgcd, out uint pcFetched);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Skip([In] uint cConnections);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Reset();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Clone([MarshalAs(UnmanagedType.Interface)] out IEnumConnections ppEnum);
	}

	/// <summary>
	/// Query a native object for this interface to reach its event sources; each source is found by
	/// the IID of one of the *Events interfaces above.
	/// </summary>
	[Guid("B196B284-BAB4-101A-B69C-00AA00341D07"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport, ComVisible(true)]
	public interface IConnectionPointContainer
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void EnumConnectionPoints([MarshalAs(UnmanagedType.Interface)] out IEnumConnectionPoints ppEnum);

		/// <summary>
		/// riid is passed by ref because the native signature takes a pointer to the GUID, so the
		/// IID must be held in a local variable, for example one copied from
		/// typeof(IMbnConnectionEvents).GUID.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void FindConnectionPoint([In] ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out IConnectionPoint ppCP);
	}

	[ComImport, ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("B196B285-BAB4-101A-B69C-00AA00341D07")]
	public interface IEnumConnectionPoints
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void RemoteNext([In] uint cConnections, [MarshalAs(UnmanagedType.Interface)] out IConnectionPoint ppCP, out uint pcFetched);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Skip([In] uint cConnections);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Reset();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Clone([MarshalAs(UnmanagedType.Interface)] out IEnumConnectionPoints ppEnum);
	}

	/// <summary>
	/// One event source on a native object: Advise attaches a sink and returns a cookie, and
	/// Unadvise with that cookie detaches it.
	/// </summary>
	[ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport, Guid("B196B286-BAB4-101A-B69C-00AA00341D07")]
	public interface IConnectionPoint
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetConnectionInterface(out Guid pIID);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void GetConnectionPointContainer([MarshalAs(UnmanagedType.Interface)] out IConnectionPointContainer ppCPC);

		/// <summary>
		/// pUnkSink is marshaled as IUnknown, so the managed object is wrapped for COM and must
		/// implement the event interface this point serves. Keep pdwCookie, because Unadvise needs
		/// it to detach the sink.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Advise([In] [MarshalAs(UnmanagedType.IUnknown)] object pUnkSink, out uint pdwCookie);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void Unadvise([In] uint dwCookie);

		/// <summary>
		/// Yields an IEnumConnections over the sinks currently advised on this point.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		void EnumConnections([MarshalAs(UnmanagedType.Interface), ComAliasName("MbnApi.LPENUMCONNECTIONS")] out IEnumConnections ppEnum);
	}
}
