/*
 * Defines internal exception types derived from ApplicationException: a base type plus two
 * subclasses that callers can catch separately.
 */
using System;

namespace Galrotro.BusinessLogic {
	internal class WwanException : ApplicationException {
		public WwanException() { }
	}

	internal class InvalidWwanConnectionProfile : WwanException {
		public InvalidWwanConnectionProfile() { }
	}

	internal class InvalidWwanConnection : WwanException {
		public InvalidWwanConnection() { }
	}
}
