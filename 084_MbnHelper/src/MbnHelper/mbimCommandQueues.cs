/*
 * Keeps one process-wide list of pending phonebook commands, with every read or change taken under
 * one lock object. Callers append with Add and take commands off in three ways: from the front,
 * the last queued write, or every queued delete at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MbnHelper
{
    class mbimCommandQueues
    {
        internal static bool IsPbCommandQueueEmpty
        {
            get
            {
                lock (pbCommandQueueLock)
                {
                    return (pbCommandQueue.Count == 0);
                }
            }
        }

        static List<CommandQueueType> pbCommandQueue = new List<CommandQueueType>();
        static object pbCommandQueueLock = new object();

        internal static  void Add(CommandQueueType entry)
        {
            lock (pbCommandQueueLock)
            {
                pbCommandQueue.Add(entry);
            }
        }

        internal static CommandQueueType GetFirstInPbCommandQueue()
        {
            // On an empty queue the caller gets a MbimNoCid command with null Param instead of
            // null.
            CommandQueueType firstCommand = new CommandQueueType(MbimPbCommands.MbimNoCid, null);
            lock (pbCommandQueueLock)
            {
                if (pbCommandQueue.Count == 0) return firstCommand;
                else
                {
                    firstCommand = pbCommandQueue.First();
                    pbCommandQueue.Remove(pbCommandQueue.First());
                    return firstCommand;
                }
            }
        }

        /// <summary>
        /// Keeps the Param and position of the last write command found; e.g. for [Write A, Delete,
        /// Write B] it returns B's list and leaves [Write A, Delete]. With no write command it
        /// returns a new empty list.
        /// </summary>
        internal static List<PbEntry> IsWritePbEntriesInCommandQ()
        {
            List<PbEntry> entries = new List<PbEntry>();
            lock (pbCommandQueueLock)
            {
                int i = -1;
                foreach (CommandQueueType e in pbCommandQueue)
                {
                    if (e.Command == MbimPbCommands.MbimCidPhonebookWrite)
                    {
                        entries = e.Param;
                        i = pbCommandQueue.IndexOf(e);
                    }
                }

                // Remove the entry from the queue
                if (i > -1) pbCommandQueue.Remove(pbCommandQueue[i]);

                return entries;
            }
        }

        /// <summary>
        /// Gathers every delete command's entries in queue order and removes those commands; e.g.
        /// [Delete{1,2}, Write, Delete{3}] yields [1,2,3] and leaves [Write]. Walking backwards
        /// keeps removals from shifting indexes not yet visited.
        /// </summary>
        internal static List<PbEntry> IsDeletePbEntriesInCommandQ()
        {
            List<PbEntry> entries = new List<PbEntry>();
            lock (pbCommandQueueLock)
            {
                // Remove the delete commands from the queue
                for (int i = pbCommandQueue.Count - 1; i >= 0; i--)
                {
                    CommandQueueType e = pbCommandQueue[i];
                    if (e.Command == MbimPbCommands.MbimCidPhonebookDelete)
                    {
                        if (e.Param != null) entries.InsertRange(0, e.Param);
                        pbCommandQueue.Remove(e);
                    }
                }

                return entries;
            }
        }
    }
}
