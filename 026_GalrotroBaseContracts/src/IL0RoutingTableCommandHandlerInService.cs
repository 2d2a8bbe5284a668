namespace Galrotro.Base.Contracts
{
	using System.Collections.Generic;
	
	/// <summary>
	/// Provides methods to load <see cref="IL0RoutingTableCommand"/> items
	/// from a file that was saved by in-process code.
	/// </summary>
	public interface IL0RoutingTableCommandHandlerInService
	{
	  /// <summary>
	  /// Loads routing table commands from the file and then removes the file.
	  /// </summary>
	  /// <param name="filename">A filename in a writable directory from AgentService point of view e.g. the "ProgramData" directory.</param>
	  /// <param name="commands"><see cref="IL0RoutingTableCommand"/> items that are to be loaded from the file.</param>
	  /// <returns>True if the file was loaded and the file was removed successfully; false otherwise.</returns>
 		bool LoadCommandsAndDeleteFile(string filename, IList<IL0RoutingTableCommand> commands);
	}
}
