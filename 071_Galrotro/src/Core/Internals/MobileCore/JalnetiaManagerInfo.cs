namespace Galrotro.Core.Internals.MobileCore
{
	/// <summary>
	/// Holds a JalnetiaManager instance and whether it was successfully stopped.
	/// </summary>
	internal class JalnetiaManagerInfo
	{
		/// <summary>
		/// Held as object, so callers must cast to the manager type.
		/// </summary>
		internal object Manager
		{
			get;
			private set;
		}

		internal bool IsSuccessfullyStopped
		{
			get;
			set;
		}

		internal JalnetiaManagerInfo(object manager)
		{
			Manager = manager;
			// A new holder always starts as not stopped, until a successful stop sets the flag.
			IsSuccessfullyStopped = false;
		}
	}
}
