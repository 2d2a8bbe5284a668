namespace Galrotro.DeviceAccess.Contracts
{
	/// <summary>
	/// Event arguments for <see cref="IAbcNotifier.ChangedABC"/>.
	/// </summary>
	public class AbcNotifierEventArgs : TickCountEventArgs
	{
		/// <summary>
		/// The changed value.
		/// </summary>
		public AbcNotifierChange Change { get; private set; }
    public AbcNotifierEventArgs (AbcNotifierChange change) { Change = change; }
	}

	/// <summary>
	/// Flags values are distinct bits, so several changes can be combined in one Change value and
	/// tested with HasFlag or a bitwise AND.
	/// </summary>
	[System.Flags]
	public enum AbcNotifierChange
	{
		NetworkAvailability = 0x1,
		Roaming = 0x2,
		NetworkStatus = 0x4,
		NetworkActivity = 0x8,

		/// <summary>
		/// The four connection phase bits are separate flags, so nothing in the type stops a
		/// combination of phases.
		/// </summary>
		Disestablishing = 0x10,
		Disestablished = 0x20,
		Establishing = 0x40,
		Established = 0x80,
		/// <summary>
		/// data usage has been changed
		/// </summary>
		ThroughputSample = 0x100,
		/// <summary>
		/// <see cref="IAbcNotifier.ErrorOnConnect"/> was called.
		/// </summary>
		ErrorOnConnect = 0x200,
		ErrorOnDisconnect = 0x400
	}

	[System.Flags]
	public enum AbcNotifierError
	{
		/// <summary>
		/// Only one error bit is defined so far; keep new members as single distinct bits.
		/// </summary>
		ConnectingError = 0x1
	}
}
