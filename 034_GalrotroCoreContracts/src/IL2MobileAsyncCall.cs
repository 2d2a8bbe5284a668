/*
 * Lets callers signal a mobile operation, named by an OpCode, asynchronously.
 */
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
	public interface IL2MobileAsyncCall
	{
		void AsyncSignal(OpCode operation);
	}
}
