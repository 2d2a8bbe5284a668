/*
 * Wraps a native UI interface object and exposes its callbacks as overridable virtual methods. The
 * constructor allocates a raw native block, constructs the native object in it with a reference to
 * this instance (passed as IMWanUiInterface), and keeps the resulting pointer in nui. Every
 * callback has an empty or fixed default, so a subclass overrides only the ones it needs.
 * Dispose(true) destroys and frees the native object before disposing the base class.
 */
namespace Galrotro.DeviceAccess.LegacyWrapper
{
	/// MWanUiInterface - class corresponding to CWanUiInterface
	/// Is expected to serve as either the base class or the custom interface for all MWanSdk clients
	public class MWanUiInterface : DeviceEventProvider, IMWanUiInterface
	{
		/// I : operator CWanUiInterface*()
		/// Den nativen CWanUiInterface-Zeiger erhalten
		internal unsafe CWanUiInterface* op_Explicit() { return (CWanUiInterface*)nui; }


		/// I : MWanUiInterface()
		///
		/// Special ctor
		public unsafe MWanUiInterface()
		{
			// Stays false if anything below throws, so the outer finally calls base.Dispose(true)
			// on the half-built object before the exception leaves the constructor.
			bool constructed = false;
			try {  // take care of the 'this' self-reference in construction
				// Raw memory comes first; ConstructUiInterface then builds the native object in
				// place inside this block.
				FullCWanUiInterface* tmpnui = (FullCWanUiInterface*)NativeModule.New(20);
				bool created = false;
				try {
					// A local copy is needed because `this` cannot be passed by ref in a class.
					IMWanUiInterface self = this;
					// If New returned null, no construction is attempted and nui stays null
					// without an exception, so later users must handle a null nui.
					nui = (tmpnui != null) ? NativeModule.ConstructUiInterface( tmpnui, ref self ) : null;
					created = true;
				}
				finally {
					// The block is freed here only when ConstructUiInterface threw. On success,
					// nui owns the block and _destruct frees it.
					if (!created)
						NativeModule.Delete( tmpnui );
				}
				constructed = true;
			}
			finally {
				if (!constructed)
					base.Dispose(true);
			}
		}

		
    /// <summary>
    /// Runs the native destructor before freeing the memory, which is the reverse of construction.
    /// Clearing nui makes a second call do nothing.
    /// </summary>
    private unsafe void _destruct()
    {
      FullCWanUiInterface* tmpnui = nui;
      if (tmpnui != null) {
      	NativeModule.DestructUiInterface (tmpnui);
      	NativeModule.Delete (tmpnui);
      	nui = null;
      }
    }


/* Methods */

		public virtual void Initializing()
		{
		}


		public virtual void PortBlocked( string port )
		{
		}


		public virtual void Disabled()
		{
		}

		
		public virtual void RawService( WanRawService circuitService, WanRawService packetService )
		{
		}
		
		
		public virtual void DeviceDetected( string description )
		{
		}

		
		public virtual void CardDetected( string technology )
		{
		}


		public virtual void CardNotDetected()
		{
		}


		public virtual void CardLocked()
		{
		}


		public virtual void CardUnlocked()
		{
		}


		public virtual void SearchingForCarrier( bool simPinChecked )
		{
		}


		public virtual void NetworkAvailable( bool roaming, ServiceType serviceType )
		{
		}


		public virtual void NoService()
		{
		}


		public virtual void NoSimDetected()
		{
		}


		public virtual void OperatorInfoReady( MOperatorInfo[] OpInfo )
		{
		}

		
		public virtual void SmsEvent( WanSmsEvent @event, object data )
		{
		}


		public virtual void PhonebookEvent( WanPbEvents @event, object data )
		{
		}


		/// <summary>
		/// Each TraceFilter* default returns false regardless of its argument. A subclass overrides
		/// one to return a different value for selected inputs.
		/// </summary>
		public virtual bool TraceFilterSmsEvt( WanSmsEvent @event )
		{
			return false;
		}


		public virtual bool TraceFilterPbEvt( WanPbEvents @event )
		{
			return false;
		}


		public virtual void TripletResponse( WanTripletResponse response, string kc, string sres )
		{
		}


		public virtual void UssdMessage( WanUssdStatus status, byte[] byteArray, int length, byte cbsDcs )
		{
		}

		
		public virtual void DeviceMonitor( byte[] byteArray, DevMonDataType type, uint timestamp )
		{
		}


		public virtual void DeviceMonitorRx( string received, uint timestamp )
		{
		}


		public virtual void DeviceMonitorTx( string transmitted, uint timestamp )
		{
		}


		public virtual bool TraceFilterDevMon( DevMonDataType type )
		{
			return false;
		}

		
		public virtual bool TraceFilterDataTx( string command )
		{
			return false;
		}


		public virtual bool TraceFilterDataRx( string response, out bool isErrResponse )
		{
			// An out parameter must be assigned on every return path, so the default sets it to
			// false.
			isErrResponse = false;
			return false;
		}
		
		
		public virtual void PowerChange( WanResult result, WanDevPowerLevel newLevel )
		{
		}


		public virtual void RequestedPowerChange( WanResult result, WanDevPowerLevel newLevel )
		{
		}


		public virtual void DevicePowerChange( WanDevPowerLevel newLevel )
		{
		}


		public virtual void Connected( string carrierDescription, ServiceType serviceType )
		{
		}


		public virtual void Disconnected()
		{
		}


		public virtual void Connecting( )
		{
		}


		public virtual void Disconnecting( )
		{
		}


		public virtual void DisconnectFailed( WanResult eReason )
		{
		}

		
		public virtual void UpdateRssi( int value, int percent )
		{
		}


		public virtual void UpdateBattery( int nLevel )
		{
		}


		public virtual void SetRoaming( bool roaming )
		{
		}


		public virtual bool IsRoamingAllowed( int b )
		{
			// Returns true for any value of b unless overridden.
			return true;
		}
		
		
		public virtual void PPPStatus( uint dwError, RasConnState tRasStatus )
		{
		}


		public virtual void Closed()
		{
		}


		public virtual void UpdTxRxBytesEx( ulong qwTxBytes, ulong qwRxBytes )
		{
		}


		public virtual bool TraceFilterUpdEvt( UpdateEvents updEvt )
		{
			return false;
		}
		
		
		public virtual void IotaStatus( IotaStatus iotaStatus )
		{
		}
		

		public virtual void DeviceInfoReady( MWanDeviceData deviceData )
		{
		}

		
		public virtual void LocationUpdate( uint cellId, uint lac )
		{
		}


		public virtual void DeviceDataReady( int[] ready, uint count )
		{
		}


		public virtual void MediaConnected()
		{
		}


		public virtual void MediaDisconnected()
		{
		}


		public virtual void InheritedConnectionDetected( uint dwFlags )
		{
		}

		/// public virtual void RawInfo( bool );
		/// Interface method
		public virtual void RawInfo( bool supported )
		{
		}


		/// public virtual void RawError( MWanRawError );
		/// Interface method
		public virtual void RawError( MWanRawError error )
		{
		}
		
/* End methods */

		
    protected override void Dispose(bool b)
    {
      // In the disposing path, the native release runs inside try so base.Dispose(true) still runs
      // if _destruct throws. In the finalizer path (b false), _destruct is not called, so nui is
      // not released there.
      if (b) {
        try {
          _destruct();
        }
        finally {
          base.Dispose(true);
        }
      }
      else
        base.Dispose(false);
    }
    

		/// Verweis auf die natürlich ungemanagte C++ Instanz der MWanUiInterface Klasse
		unsafe private FullCWanUiInterface* nui;
	}
}
