using System;
using System.Text;


namespace Galrotro.DeviceAccess.LegacyWrapper
{
	/// MWanImplementation - class corresponding to CWanImplementation
	public partial class MWanImplementation : DeviceFeedbackProvider, IDisposable
	{
/* Methods */


		/// private protected unsafe void initializeIntfcTrace()
		private protected unsafe void initializeIntfcTrace()
		{
			IntfcTrace* tmptrace = (IntfcTrace*)NativeModule.New(28);
			bool created = false;
			try {
				// If ConstructIntfcTrace throws, the raw 28-byte block is freed in the finally
				// block; a failed allocation leaves trace null.
				trace = (tmptrace != null) ? NativeModule.ConstructIntfcTrace(tmptrace, IntfcTraceClass.TRACE_WAN_INTFC) : null;
				created = true;
			}
			finally {
				if (!created)
					NativeModule.Delete(tmptrace);
			}
		}


		private protected unsafe void finalizeIntfcTrace()
		{
			IntfcTrace* tmptrace = trace;
			if (tmptrace != null) {
				NativeModule.DestructIntfcTrace(tmptrace);
				NativeModule.Delete(tmptrace);
			}
			// The field is cleared even when it was already null, so a repeated call does nothing.
			trace = null;
		}


		/// Destructor
		private void _destruct()
		{
			// The sub-interfaces wrap pointers into the native implementation, so they are
			// disposed before finalizeWanSdk releases it.
			if (si != null) {
				((IDisposable)si).Dispose();
				si = null;
			}
	
			if (pi != null) {
				((IDisposable)pi).Dispose();
				pi = null;
			}
		
			finalizeWanSdk();
		}


		/// protected unsafe void InitSmsPbInterfaces
		protected unsafe void InitSmsPbInterfaces()
		{			
			// The SMS interface sits 4 bytes into the native object, while the phonebook interface
			// uses the object's base address; with a null nimp both wrappers receive null.
			CWanSmsInterface* tmpIf = (nimp != null) ? (CWanSmsInterface*)((byte*)nimp + 4) : null;
			si = new MWanSmsInterface( tmpIf );
			pi = new MWanPbInterface( (CWanPbInterface*)nimp );
		}
/* End methods */


/* Accessors */
		/// public MWanSmsInterface SmsInterface { get; }
		/// Gets the SMS sub-interface; may return null if feature not supported
		public MWanSmsInterface SmsInterface { get { return si; } }
		
		
		/// public MWanPbInterface PbInterface { get; }
		/// Gets the Phonebook sub-interface; may return null if feature not supported
		public MWanPbInterface PbInterface { get { return pi; } }
/* End accessors */
		

		/// private protected unsafe MWanImplementation()
		/// Sets up the interface trace and the special password hook
		private protected unsafe MWanImplementation()
		{
			initializeIntfcTrace();
			SpecialPasswordHook = new SPDelegate( SpecialPasswordSetter );
		}


		/// unsafe void Check()
		/// Checks if Wan SDK has been shut down
		private unsafe void Check()
		{
			// A null nimp marks the SDK as shut down or never started.
			if (nimp == null)
				throw new InvalidOperationException(
					"Wan SDK has been shut down" );
		}


    protected virtual void Dispose(bool b)
    {
      // The finalizer path calls only finalizeWanSdk, because the managed sub-interface objects
      // may already have been finalized.
      if (b)
        _destruct();
      else
        finalizeWanSdk();
    }

    public void Dispose()
    {
      Dispose( true );
      GC.SuppressFinalize(this);
    }
    
    public WanTripletRequest TripletRequest( string rand )
    { return TripletRequest( rand, WanTripletRequestType.Default ); }
    
    
    public WanResult SetUssd()
    { return SetUssd( true ); }
    
    
    /// public bool SendRawData(string)
    /// Send raw bytes via control channel
    public bool SendRawData( string asciiData )
    {
    	Check();
    	// Characters outside ASCII are replaced during encoding rather than raising an error.
    	byte[] data = System.Text.Encoding.ASCII.GetBytes( asciiData );
    	return SendRawData( data );
    }

    
    ~MWanImplementation()
    { Dispose(false); }


		/// Verweis auf die natürlich ungemanagte C++ Instanz der CWanImplementation Klasse
		unsafe private protected CWanImplementation* nimp;
		
		/// Verweis auf die natürlich ungemanagte C++ Instanz der IntfcTrace Klasse
		unsafe private protected IntfcTrace* trace;
		
		/// Wrapper Objekt für SMS
		MWanSmsInterface si;
		
		/// Wrapper Objekt für Phonebook
		MWanPbInterface pi;
	}
}
