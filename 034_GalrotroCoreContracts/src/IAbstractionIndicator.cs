using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.Core.Contracts
{
	/// <summary>
	/// This interface provides information about the current abstraction level in use.
	/// </summary>
	public interface IAbstractionIndicator
	{	
		/// <summary>
		/// Returns the current connectivity indicator.
		/// </summary>
		string DeviceAccessConnectivityIndicator { get; }
	}

}
