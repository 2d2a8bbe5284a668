using System;

namespace Galrotro.NtServiceMessaging {
	/// <summary>
	/// Exception class that is used by the NT Service Message Communication
	/// Channel technology.
	/// </summary>
	[Serializable]
	public class ChannelException : Exception {
		/// <summary>
		/// Default constructor for the exception class.
		/// </summary>
		public ChannelException() {}

		/// <summary>
		/// Constructor for the exception class that allows the creation
		/// of an exception with a custom message.
		/// </summary>
		/// <param name="message">
		/// Custom text with information about the exception.
		/// </param>
		public ChannelException(string message) : base(message) {}
	}
}
