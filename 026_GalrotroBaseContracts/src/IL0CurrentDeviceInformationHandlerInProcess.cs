namespace Galrotro.Base.Contracts
{
	/// <summary>
	/// Provides methods to load <see cref="IL0CurrentDeviceInformation"/> items
	/// from a file that was saved by the AgentService process.
	/// </summary>
	public interface IL0CurrentDeviceInformationHandlerInProcess
	{
	  /// <summary>
	  /// Loads the current device information from the file.
	  /// </summary>
	  /// <param name="deviceInformation"><see cref="IL0CurrentDeviceInformation"/> item that is to be loaded from the file.</param>
	  /// <returns>True if the file was loaded successfully and the contents are correct; false otherwise.</returns>
 		bool LoadCurrentDeviceInformation(out IL0CurrentDeviceInformation deviceInformation);
	}
}
