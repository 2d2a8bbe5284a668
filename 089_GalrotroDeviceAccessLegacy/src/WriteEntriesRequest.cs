/*
 * Request that holds a phonebook storage and the entries to write, and hands both to
 * SingleThreadActor.MIII.WriteEntries when executed. The returned result is kept in Result, which
 * stays null until Execute has run.
 */
using System;
using System.Collections.Generic;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Legacy
{
   [Serializable]
   internal sealed class WriteEntriesRequest : Request
   {
      private L1PhonebookStorage storage;
      private IEnumerable<IL1PhonebookEntry> entries;

      internal IL1PhonebookResult Result { get; private set; }


      public WriteEntriesRequest()
      {
      }

      internal WriteEntriesRequest(L1PhonebookStorage storage, IEnumerable<IL1PhonebookEntry> entries,
         AsyncCallbackEx client, object state)
         : base(state, client)
      {
         this.storage = storage;
         this.entries = entries;
      }

      internal override void Execute(object state)
      {
         Result = SingleThreadActor.MIII.WriteEntries(storage, entries);
      }
   }
}
