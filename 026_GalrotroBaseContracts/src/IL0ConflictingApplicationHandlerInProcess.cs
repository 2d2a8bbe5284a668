namespace Galrotro.Base.Contracts
{
	using System.Collections.Generic;
	
	/// <summary>
	/// Provides methods to load <see cref="IL0ConflictingApplicationInfo"/> items
	/// from a file that is accessible from the AgentService process.
	/// </summary>
	public interface IL0ConflictingApplicationHandlerInProcess
	{
	  /// <summary>
	  /// Loads all applications with conflicting behaviour from the specified file.
	  /// </summary>
	  /// <param name="filename">A filename in a readable directory from service point of view e.g. the "ProgramData" directory.</param>
	  /// <param name="applications"><see cref="IL0ConflictingApplicationInfo"/> items that are to be loaded from the file.</param>
	  /// <returns>True if the file was read and applications were loaded successfully; false otherwise.</returns>
 		bool LoadApplications(string filename, IList<IL0ConflictingApplicationInfo> applications);
	}
}
