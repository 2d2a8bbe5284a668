/*
 * Starts a dial-up connection for the named entry and returns a success flag.
 */
namespace Galrotro.Core.Interfaces
{
	using Galrotro.Core.Contracts;

	internal interface ICoreDialUpService
	{
		bool ConnectDialUp(string entryName);
	}
}
