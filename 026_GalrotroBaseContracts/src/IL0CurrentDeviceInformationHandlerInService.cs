namespace Galrotro.Base.Contracts
{
	/// <summary>
	/// Provides methods to save <see cref="IL0CurrentDeviceInformation"/> items
	/// to a file that is accessible from in-process code.
	/// </summary>
	public interface IL0CurrentDeviceInformationHandlerInService
	{
	  /// <summary>
	  /// Saves the current device information in a file which can be utilized by in-process code.
	  /// </summary>
	  /// <param name="deviceInformation"><see cref="IL0CurrentDeviceInformation"/> item to save in the file.</param>
	  /// <returns>True if the file is created and saved successfully; false otherwise.</returns>
 		bool SaveCurrentDeviceInformation(IL0CurrentDeviceInformation deviceInformation);
	}
}
