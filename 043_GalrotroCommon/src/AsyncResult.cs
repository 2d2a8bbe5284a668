using System;


namespace Galrotro.Common
{

	[System.Runtime.InteropServices.ComVisible(false)] 	
	public sealed class AsyncResult<TResult> : AsyncResultNoResult
	{
		// Field set when operation completes
		private TResult result = default(TResult);

		/// <summary>
		/// Completion is signalled through the base class only; the result is kept here and read
		/// back after the base wait returns.
		/// </summary>
		public AsyncResult(AsyncCallback asyncCallback, Object state) : base(asyncCallback, state) { }

		public void SetAsCompleted(TResult result, Boolean completedSynchronously) 
		{
			// Save the asynchronous operation's result
			this.result = result;

			// Tell the base class to set the event
			base.SetAsCompleted(null, completedSynchronously);
		}

		/// <summary>
		/// Hides the base EndInvoke so callers get a typed result; the base call blocks and
		/// rethrows any stored exception first.
		/// </summary>
		new public TResult EndInvoke() 
		{
			base.EndInvoke(); // Wait until operation has completed 
			return result;    // Return the result (if above didn't throw)
		}
	}
}
