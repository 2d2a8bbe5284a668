/*
 * Returns asynchronous call objects for a given mobile connection core or SMS core.
 */
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
	public interface IL2AsyncCallProvider
	{
		IL2MobileAsyncCall GetalvoZoAsyncCall(IMobileConnectionServices mobileCore);
		IL2SmsAsyncCall GetSmsAsyncCall(ISmsHandler smsCore);
	}
}
