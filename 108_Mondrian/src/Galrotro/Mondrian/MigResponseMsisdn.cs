namespace Galrotro.Mondrian
{
	/// <summary>
	/// The operator back-end's answer to GetMsisdn, passed to GetMsisdnNotification; msisdn is
	/// empty when no number was obtained.
	/// </summary>
	public class MigResponseMsisdn : MsisdnEventArgs
	{
	}
}
