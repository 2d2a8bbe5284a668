namespace Galrotro.Base.Contracts
{
	using System.Collections.Generic;
	
	/// <summary>
	/// Provides methods to save <see cref="IL0RoutingTableCommand"/> items
	/// to a file that is accessible from the AgentService process.
	/// </summary>
	public interface IL0RoutingTableCommandHandlerInProcess
	{
	  /// <summary>
	  /// Creates a file with the saved routing table commands.
	  /// </summary>
	  /// <param name="filename">A filename in a writable directory from AgentService point of view e.g. the "ProgramData" directory.</param>
	  /// <param name="commands"><see cref="IL0RoutingTableCommand"/> items that are to be saved in the file.</param>
	  /// <returns>True if the file was created and commands were saved successfully; false otherwise.</returns>
 		bool CreateFileAndSaveCommands(string filename, IEnumerable<IL0RoutingTableCommand> commands);
	}
}
