using System;

namespace Galrotro.Base.Contracts
{
	/// <summary>
	/// Basic information for a conflicting application
	/// </summary>
	public interface IL0ConflictingApplicationInfo
	{
		/// <summary>
		/// The unique identifier for the conflicting application
		/// </summary>
		short Id { get; }

		/// <summary>
		/// The name of the conflicting application for display in the UI
		/// </summary>
		string GuiName { get; }

		/// <summary>
		/// The type of the conflicting application
		/// </summary>
		L0ConflictingApplicationType Type { get; }
	}
}
