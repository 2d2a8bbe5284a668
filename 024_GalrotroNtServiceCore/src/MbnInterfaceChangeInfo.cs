/*
 * Immutable record of one interface arrival or removal: when it was seen, which kind, and the
 * interface Guid.
 */
using System;

namespace Galrotro.NtService.Core
{
  internal class MbnInterfaceChangeInfo
  {
    internal MbnInterfaceChangeInfo(DateTime timestamp, bool isArrival, Guid id)
    {
      Timestamp = timestamp;
      IsArrival = isArrival;
      Id = id;
    }

    internal DateTime Timestamp { get; private set; }

    internal bool IsArrival { get; private set; }

    internal Guid Id { get; private set; }
  }
}
