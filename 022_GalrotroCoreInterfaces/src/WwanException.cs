/*
 * WWAN exceptions built only with parameterless constructors; catching WwanException also catches
 * both invalid-connection subclasses.
 */
namespace Galrotro.Core.Interfaces
{
	using System;

	internal class WwanException : ApplicationException
	{
		public WwanException()
		{
		}
	}


	internal class InvalidWwanConnection : WwanException
	{
		public InvalidWwanConnection()
		{
		}
	}


	internal class InvalidWwanConnectionProfile : WwanException
	{
		public InvalidWwanConnectionProfile()
		{
		}
	}
}
