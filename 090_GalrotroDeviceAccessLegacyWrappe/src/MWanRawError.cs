#define DEBUG
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace Galrotro.DeviceAccess.LegacyWrapper
{
	/// MWanRawError - represents raw error report.
	public sealed class MWanRawError
	{
		/// internal unsafe MWanRawError( WAN_RAW_ERROR_STRUCT* )
		/// Internal constructor, copies the native raw error report
		internal unsafe MWanRawError( WAN_RAW_ERROR_STRUCT* nwre )
		{
			// These checks exist only in builds where DEBUG is defined, which this file forces;
			// the values are cast into the managed enums unchecked.
			Debug.Assert( (int)nwre->eSeverity != 4 );
			Debug.Assert( ((int)nwre->eOrigin != 0) && ((int)nwre->eOrigin != 1) );
			this.severity = (WanRawSeverity) nwre->eSeverity;
			this.origin   = (WanRawIntfc)    nwre->eOrigin;
			// All four strings are copied out now, so the object stays valid after the native
			// report is gone; a zero pointer becomes null.
			this.userFunction = Marshal.PtrToStringUni( new IntPtr(nwre->pszUserFunction) );
			this.source       = Marshal.PtrToStringUni( new IntPtr(nwre->pszSource) );
			this.errorCode    = Marshal.PtrToStringUni( new IntPtr(nwre->pszErrorCode) );
			this.comment      = Marshal.PtrToStringUni( new IntPtr(nwre->pszComment) );
		}
		
		/// public WanRawSeverity Severity   { get; }
		/// WanRawSeverity property
		public WanRawSeverity Severity   { get { return severity; } }
		
		/// public WanRawIntfc Origin { get; }
		/// WanRawIntfc property
		public WanRawIntfc Origin { get { return origin; } }
		
		/// public string UserFunction { get; }
		/// string property
		public string UserFunction { get { return userFunction; } }
		
		/// public string Source { get; }
		/// string property
		public string Source { get { return source; } }
		
		/// public string ErrorCode { get; }
		/// string property
		public string ErrorCode { get { return errorCode; } }
		
		/// public string Comment { get; }
		/// string property
		public string Comment { get { return comment; } }
		
		/// private WanRawSeverity severity
		/// member variable
		private WanRawSeverity severity;
		
		/// private WanRawIntfc origin
		/// member variable
		private WanRawIntfc origin;
		
		/// private string userFunction
		/// member variable
		private string userFunction;
		
		/// private string source
		/// member variable
		private string source;
		
		/// private string errorCode
		/// member variable
		private string errorCode;
		
		/// private string comment
		/// member variable
		private string comment;
	}
}
