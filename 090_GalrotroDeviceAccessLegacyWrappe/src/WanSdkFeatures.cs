using System;
using System.Runtime.InteropServices;


namespace Galrotro.DeviceAccess.LegacyWrapper
{
	/// WanSdkFeatures -
	/// C#-Wrapper Klasse kapselt die C++-Struktur WAN_SDK_FEATURES_STRUCT
	public sealed class WanSdkFeatures : IDisposable
	{
		/// <summary>
		/// The native block is allocated by the field initializer before this body runs, so every
		/// field here writes into the 16-byte block that the first field reports as its size.
		/// </summary>
		public unsafe WanSdkFeatures()
		{
			nwsf->ulSize = 16;
			// Zero string pointers are the "not set" state that _destruct checks for, and the path
			// getters then return null.
			nwsf->pSierraHpPowerApiPath = 0;
			nwsf->pVendorLoggingPath = 0;
			nwsf->bDoNotDisconnectOnClose = false;
			nwsf->bEnableRasInheritance = false;
		}


		/// I : ~WanSdkFeatures()
		/// This dtor cleans up the native string pointers
		private void _destruct()
		{
			unsafe {
				// A null pointer means the object is already released, so repeated Dispose calls
				// do nothing.
				if (nwsf != null) {
					IntPtr s;
					
					// Each path string is released before the struct that holds its pointer; the
					// other order would read freed memory.
					s = new IntPtr(nwsf->pSierraHpPowerApiPath);
					if (s != IntPtr.Zero)
						NativeModule.Delete( (void*) s );
						
					s = new IntPtr(nwsf->pVendorLoggingPath);
					if (s != IntPtr.Zero)
						NativeModule.Delete( (void*) s );
					
					NativeModule.Delete( nwsf );
					// Clearing the pointer makes Check throw for any later property access.
					nwsf = null;
				}
			}
		}

		
		/// I : !WanSdkFeatures()
		/// Finalizer body, releases the object via Dispose()
		private void _finalize()
		{ ((IDisposable)this).Dispose(); }
		
		
		/// I : operator WAN_SDK_FEATURES_STRUCT*()
		/// Den nativen Zeiger erhalten
		internal unsafe WAN_SDK_FEATURES_STRUCT* op_Explicit() { return nwsf; }


		/// I : Check()
		/// Wenn das Objekt schon freigegeben ist, erzeuge eine Exception
		private unsafe void Check()
		{
			// Every accessor calls this first, so use after Dispose fails with an exception
			// instead of touching freed native memory.
			if (nwsf == null) throw new System.InvalidOperationException(
					"WanSdkFeatures object has been disposed" );
		}


		/// I : SierraHpPowerApiPath
		public unsafe string SierraHpPowerApiPath
		{
			get
			{
				Check(); 
				// A zero pointer gives null, not an empty string.
				return Marshal.PtrToStringUni( new IntPtr(nwsf->pSierraHpPowerApiPath) );
			}
		}

		
		/// I : VendorLoggingPath
		public unsafe string VendorLoggingPath
		{
			get
			{
				Check(); 
				return Marshal.PtrToStringUni( new IntPtr(nwsf->pVendorLoggingPath) );
			}
		}


		/// I : DoNotDisconnectOnClose
		public unsafe bool DoNotDisconnectOnClose
		{
			get
			{
				Check(); 
				return nwsf->bDoNotDisconnectOnClose;
			}
			set
			{
				Check();
				nwsf->bDoNotDisconnectOnClose = value;
			}
		}


		/// I : EnableRasInheritance
		public unsafe bool EnableRasInheritance
		{
			get
			{
				Check(); 
				return nwsf->bEnableRasInheritance;
			}
			set
			{
				Check();
				nwsf->bEnableRasInheritance = value;
			}
		}

		
    protected void Dispose(bool b)
    {
      // Only the explicit Dispose path releases the native block here.
      if (b)
        _destruct();
      else
        _finalize();
    }

    public void Dispose()
    {
      Dispose( true );
      // After an explicit release the finalizer has nothing left to do, so it is suppressed.
      GC.SuppressFinalize(this);
    }

    
    ~WanSdkFeatures()
    { Dispose(false); }

    
		/// Verweis auf die natürlich ungemanagte C++ Instanz der WAN_SDK_FEATURES_STRUCT Struktur
		unsafe private WAN_SDK_FEATURES_STRUCT* nwsf = (WAN_SDK_FEATURES_STRUCT*) NativeModule.New(16);
	}
}
