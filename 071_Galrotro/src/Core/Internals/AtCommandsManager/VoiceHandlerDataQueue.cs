using System;
using System.Collections;
using System.Text;

namespace Galrotro.Core.Internals.AtCommandsManager
{
    /// <summary>
    /// Cache class for queuing virtual phone data transferred into the application from device.
    /// </summary>
    /// <remarks>
    /// This is an internal data queue responsible for receiving strings transferred from the device via COM
    /// (for example, SMS information, page content) and queuing these strings until a GET is received by the application.
    /// This class is created as we need symmetrical behavior with JS clients. On the JS side, queue of
    /// responses already existed in the Web Control, thus arrived data is directly added and data is returned 
    /// on GET requests by clients. This class basically maintains the queue and the size of the queued information.
    /// </remarks>
    internal static class VoiceHandlerDataQueue
    {
        /// <summary>
        /// Object for thread sync 
        /// </summary>
        private static readonly object informationLock = new object();
        /// <summary>
        /// Queue containing <see cref="string"/> objects.
        /// </summary>
        private static readonly Queue myQueue = new Queue();
        /// <summary>
        /// Number of characters currently inside the queue.
        /// </summary>
        private static int capacity;
        /// <summary>
        /// Status flag to indicate whether the information transferred is larger than the allocated datasize.
        /// </summary>
        private static bool overflow;

        /// <summary>
        /// Inserts a string into the queue.
        /// </summary>
        /// <param name="data">Data received from GSM device.</param>
        /// <param name="maxEntries">Value indicating maximum number of entries.</param>
        internal static void InsertData(string data, int maxEntries)
        {        
            lock (informationLock)
            {
                myQueue.Enqueue(data);
                
                // The character count goes up with each item, so the read side can size its buffer
                // without walking the queue.
                capacity += data.Length;
                
                // The limit is checked after the new item is added, so at most maxEntries - 1
                // items stay queued. For example, with maxEntries 3, the third insert drops the
                // oldest item and leaves 2. A null item would throw on data.Length after it was
                // already queued.
                if (myQueue.Count >= maxEntries)
                {
                    string lastElement = myQueue.Dequeue() as string;
                    
                    capacity -= lastElement.Length;
                    
                    // The overflow flag stays set until the queue is cleared, so the next read can
                    // report that data was lost.
                    overflow = true;
                }
            }
        }

        /// <summary>
        /// Clears the queue.
        /// </summary>
        internal static void ClearData()
        {
            lock (informationLock)
            {
                myQueue.Clear();
                
                capacity = 0;

                overflow = false;
            }
        }

        /// <summary>
        /// Gets the contents in the queue
        /// </summary>
        /// <param name="content">String containing contents of the queue.</param>
        /// <returns>True if overflow encountered, false otherwise.</returns>
        internal static bool GetQueueContent(out string content)
        {
            // The size is estimated outside the lock, so it may be stale; StringBuilder grows if
            // needed. The extra two characters per item leave room for the "\r\n" added below.
            var buffer = new StringBuilder(capacity + myQueue.Count * 2);

            lock (informationLock)
            {
                var currentOverflow = overflow;

                while (myQueue.Count > 0)
                {
                    var item = myQueue.Dequeue() as string;
                    
                    buffer.Append(item);
                    
                    // Each item ends up ending in "\r\n". A "\r" is added only when the item lacks
                    // one. For example, "OK" becomes "OK\r\n" and "OK\r" becomes "OK\r\n".
                    if (!item.EndsWith("\r"))
                    {
                        buffer.Append('\r');
                    }
                    buffer.Append('\n');
                }

                // ClearData takes the same lock again, which Monitor allows on the same thread. It
                // resets the count and the overflow flag once the queue has been drained.
                ClearData();

                content = buffer.ToString();

                // The overflow flag is captured before the clear, so this read reports it and the
                // next read starts fresh.
                return currentOverflow;
            }
        }
    }
}
