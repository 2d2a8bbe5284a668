using System;

namespace Galrotro.DeviceAccess.Legacy
{
	/// <summary>
	/// Represents an exception that was generated because a 
	/// request has not been executed and has been canceled.
	/// </summary>
	internal class RequestCanceledException : ApplicationException
	{
		/// <summary>
		/// Initializes a new instance of the RequestCanceledException class.
		/// </summary>
		internal RequestCanceledException() : base("Request Canceled!")
		{
		}
    }
}
