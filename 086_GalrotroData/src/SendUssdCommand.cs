using System;
using System.Runtime.Remoting;

using Galrotro.Common;
using Galrotro.LogEngine;                            // Tracer, just better than trace

namespace Galrotro.Data
{
	/// <summary>
	/// Class for calling API function asychronously.
	/// </summary>
	public sealed class SendUssdCommand
	{
		private IConnectionServices rs;

		private USSD     command;
		private String   param;

		/// <summary>
		/// Stores the service, command and parameter for later; nothing is sent until SendUssd or
		/// BeginSendUssd is called.
		/// </summary>
		public SendUssdCommand(IConnectionServices rs, USSD command, String param)
		{
			this.rs = rs;

			this.command = command;
			this.param = param;
		}

		public void SendUssd()
		{
			using(Tracer tracer = new Tracer())
			{
				// Any failure from the service is written to the trace and swallowed, so callers
				// never see an exception from here.
				try
				{
					rs.SendUssdCommand(this.command, this.param);
				}
				catch (Exception e)
				{
					tracer.WriteErrorLine(e);
				}
			}
		}

		// Callback used when the user is expecting a fast return
		// from the function calls.
		public AsyncResultNoResult BeginSendUssd(AsyncCallback callback, Object state)
		{
			// Create the future object to return to the caller.
			AsyncResultNoResult asyncResultNoResult = new AsyncResultNoResult(callback, state);

			// Asynchronously invoke the method, passing it the object 
			// that represents the future result.
			System.Threading.ThreadPool.QueueUserWorkItem(
				new System.Threading.WaitCallback(this.SendUssdHelper), 
				asyncResultNoResult);

			// Return the new future object to the client.
			return asyncResultNoResult;
		}

		// Callback used to wait for completion of the 
		// backdground processing.
		public void EndSendUssd(IAsyncResult asyncResultNoResult)
		{
			// We know that the passed in object is really
			// our future object.
			AsyncResultNoResult realAsyncResultNoResult = (AsyncResultNoResult) asyncResultNoResult;

			// Wait on it in case the operation is not yet complete.
			realAsyncResultNoResult.EndInvoke();
		}

		// Helper method to match the syntax of our background 
		// processing method to the prototype defined by the
		// system.
		private void SendUssdHelper(Object asyncResultNoResult)
		{
			// We know for sure that the passed-in argument is an
			// AsyncResultNoResult.
			AsyncResultNoResult asyncResult = (AsyncResultNoResult) asyncResultNoResult;

			// The service is called directly so that its errors complete the future with that
			// exception and reach the caller through EndSendUssd.
			try
			{
				// Call the method syncronously  
				rs.SendUssdCommand(this.command, this.param);
				// Future is complete.
				asyncResult.SetAsCompleted(null, false);
			}
			catch(Exception e)
			{
				using(Tracer tracer = new Tracer())
				{
					tracer.WriteErrorLine(e);
				}
				// Future is complete and this time with exception.
				asyncResult.SetAsCompleted(e, false);
			}
		}
	}
}
