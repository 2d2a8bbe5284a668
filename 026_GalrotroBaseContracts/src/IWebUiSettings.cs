/*
 * Provides six read-only strings, one for each web UI section from home to locked.
 */
namespace Galrotro.Base.Contracts
{
	public interface IWebUiSettings
	{
		string Home{get;}
		string Sms{get;}
		string Account{get;}
		string Settings{get;}
		string Help {get;}
		string Locked{get;}
	}
}
