/*
 * Defines the callback shape for events whose payload is a MsisdnEventArgs.
 */
namespace Galrotro.Mondrian
{
	public delegate void EventHandlerMsisdn(object sender, MsisdnEventArgs ea);
}
