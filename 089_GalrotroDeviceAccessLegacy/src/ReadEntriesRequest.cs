/*
 * Serializable request pairing a phonebook storage with an entry list, which Execute hands to
 * SingleThreadActor.MIII.ReadEntries.
 */
using System;
using System.Collections.Generic;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Legacy
{
  [Serializable]
  internal sealed class ReadEntriesRequest : Request
  {
    private readonly L1PhonebookStorage storage;
    /// <summary>
    /// Holds the caller's list reference as given; the constructor makes no copy.
    /// </summary>
    private readonly IList<IL1PhonebookEntry> entries;

    public ReadEntriesRequest() { }

    internal ReadEntriesRequest(L1PhonebookStorage storage,
      IList<IL1PhonebookEntry> entries,
      AsyncCallbackEx client, Object state)
      : base(state, client)
    {
      this.storage = storage;
      this.entries = entries;
    }

    internal override void Execute(Object state)
    {
      SingleThreadActor.MIII.ReadEntries(storage, entries);
    }
  }
}
