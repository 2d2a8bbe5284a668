/*
 * Event payload whose public msisdn string stays null until the raiser assigns it.
 */
using System;

namespace Galrotro.Mondrian
{
	public class MsisdnEventArgs : EventArgs
	{
		public string msisdn;

		public MsisdnEventArgs()
		{
			//default
		}
	}
}
