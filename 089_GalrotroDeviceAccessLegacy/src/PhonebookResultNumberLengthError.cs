/*
 * Immutable holder that reports the maximum number length through the contract interface; only the
 * constructor sets the value.
 */
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Legacy
{
  internal class PhonebookResultNumberLengthError : IL1PhonebookResultNumberLengthError
  {
    public int MaximumLength { get; private set; }

    internal PhonebookResultNumberLengthError(int maximumLength)
    {
      MaximumLength = maximumLength;
    }
  }
}
