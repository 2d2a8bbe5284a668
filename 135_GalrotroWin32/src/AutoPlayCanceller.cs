/*
 * Initializes COM when constructed and releases held references when disposed through the standard
 * dispose pattern.
 */
using System;
using Galrotro.Base.Win32;
using System.Runtime.InteropServices;
using Galrotro.LogEngine;

namespace Galrotro.Win32
{
	public partial class AutoPlayCanceller : IDisposable
	{
		/// <summary>
		/// 	Constructor
		/// </summary>
		public unsafe AutoPlayCanceller()
		{
            m_dwRot = 0;
            Win32Common.Log(System.Diagnostics.TraceLevel.Info, "AutoPlayCanceller: before CoInit");
            // Passing 0 as the concurrency flag requests the multithreaded apartment for the
            // calling thread.
            Galrotro.Base.CppInternals.Imports.CoInitializeEx( null , 0 );
            Win32Common.Log(System.Diagnostics.TraceLevel.Info, "AutoPlayCanceller: nach CoInit");
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
            // A false flag does nothing, so references are released only on explicit Dispose.
            if (disposing)
			{
				ReleaseReferences();
			}
		}

		#region IDisposable Members

		public void  Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize( this );
		}
		#endregion

		// instance vars
		protected uint m_dwRot;
    }
}
