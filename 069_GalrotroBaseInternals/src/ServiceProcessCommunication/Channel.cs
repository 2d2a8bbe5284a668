/*
 * Carries text messages one way between processes through a named shared-memory section laid out
 * as a 36-byte header, a ring of fixed-size slots, then a conflict-information area and a
 * device-information area. CreateChannel builds the named mutex, manual-reset event and section
 * and writes the header; OpenChannel attaches to them by name and takes the sizes from that
 * header, and both hand their handles to the private constructor. The writer side puts each
 * message into one or more consecutive slots and signals the event; the reader side takes the
 * oldest message out and resets the event once the ring is empty. In the other direction, the
 * reader side stores conflict and device text that the writer side reads back. Accesses to the
 * shared header and areas in the public methods run between AcquireMainMutex and ReleaseMainMutex,
 * which also take MainSemaphore when one is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
    /// <summary>
    /// Represents a channel built upon shared memories using MMF.
    /// </summary>
    internal class Channel : IReaderChannel, IWriterChannel, IDisposable
    {
        #region private vars 
        /// <summary>
        /// Shared by every channel in the process; verbose entries trace each counter and index
        /// change, and warnings report dropped messages and oversized information.
        /// </summary>
        private static readonly Logger logger =
            LoggerProvider.GetKnownLogger(KnownLoggerType.InternalTechnicalInfo, "COMMUNICATION");



        #endregion

        #region Constants
        /// <summary>
        /// Function names passed to AcquireMainMutex and ReleaseMainMutex and used as the first
        /// argument of log lines, so entries show which operation was waiting or failing.
        /// </summary>
        private const String ReadMessageString = "ReadMessage";
        private const String WriteMessageString = "WriteMessage";
        private const String ReadConflictInformationString = "ReadConflictInformation";
        private const String WriteConflictInformationString = "WriteConflictInformation";
        private const String ReadDeviceInformationString = "ReadDeviceInformation";
        private const String WriteDeviceInformationString = "WriteDeviceInformation";
        /// <summary>
        /// Appended to the channel name to build the names of the shared objects; creator and
        /// opener derive the names the same way, so both ends must use the same suffixes to find
        /// each other.
        /// </summary>
        private const String MainMutexNameExt = ".Mutant";
        private const String SynchronizationHandleNameExt = ".Event";
        private const String FileMappingNameExt = ".Section";
        /// <summary>
        /// Size of the header at the start of the view: nine Int32 fields at byte offsets 0 to 32,
        /// so 9 × 4 = 36; the slot area begins right after it.
        /// </summary>
        private const Int32 HeaderLength = 36;
        /// <summary>
        /// Offsets of the four size limits, written once by CreateChannel and read by OpenChannel
        /// to rebuild the layout.
        /// </summary>
        private const Int32 MaximumSlotNumberPosition = 0;
        private const Int32 MaximumSlotContentLengthPosition = 4;
        private const Int32 MaximumConflictInformationLengthPosition = 8;
        private const Int32 MaximumDeviceInformationLengthPosition = 12;
        /// <summary>
        /// Offsets of the live ring and information state, changed through the properties below
        /// while the main mutex is held.
        /// </summary>
        private const Int32 CurrentSlotCounterPosition = 16;
        private const Int32 NextWrittenSlotPosition = 20;
        private const Int32 NextReadSlotPosition = 24;
        private const Int32 CurrentConflictInformationLengthPosition = 28;
        private const Int32 CurrentDeviceInformationLengthPosition = 32;
        /// <summary>
        /// Mono shares named mutexes and events only within one process: there the main mutex is
        /// joined by a named semaphore of kernel32 (the stand-in of stubs/win32), and an opened
        /// channel has an event of its own; readers wake at least once a second to read.
        /// </summary>
        private static readonly Boolean IsMono = Type.GetType("Mono.Runtime") != null;
        #endregion

        #region Members
        /// <summary>
        /// Holds this end's handles, mapped view pointer and sizes; its MainView is the base
        /// address for all header and area offsets.
        /// </summary>
        private readonly ChannelInfo channelInfo;
        /// <summary>
        /// Set by Dispose(Boolean) even when cleanup throws; the public methods check it first and
        /// throw ObjectDisposedException.
        /// </summary>
        private Boolean isDisposed;
        #endregion

        #region Properties
        /// <summary>
        /// Number of occupied slots, not messages, kept in 0..SlotCount; read and written straight
        /// in shared memory on every access, so another process sees a change at once.
        /// </summary>
        private Int32 CurrentSlotCounter
        {
            get
            {
                return Marshal.ReadInt32(channelInfo.MainView, CurrentSlotCounterPosition);
            }

            set
            {
                Marshal.WriteInt32(channelInfo.MainView, CurrentSlotCounterPosition, value);
            }
        }

        /// <summary>
        /// Ring index where the next slot is written, kept in 0..SlotCount-1 by
        /// IncrementNextWrittenSlot.
        /// </summary>
        private Int32 NextWrittenSlot
        {
            get
            {
                return Marshal.ReadInt32(channelInfo.MainView, NextWrittenSlotPosition);
            }

            set
            {
                Marshal.WriteInt32(channelInfo.MainView, NextWrittenSlotPosition, value);
            }
        }

        /// <summary>
        /// Ring index of the first slot of the oldest message; advanced past whole messages by
        /// ReadMessage and RemoveNextMessage.
        /// </summary>
        private Int32 NextReadSlot
        {
            get
            {
                return Marshal.ReadInt32(channelInfo.MainView, NextReadSlotPosition);
            }

            set
            {
                Marshal.WriteInt32(channelInfo.MainView, NextReadSlotPosition, value);
            }
        }

        /// <summary>
        /// Byte count of the UTF-8 text in the conflict area; 0 means nothing is stored and
        /// ReadConflictInformation then returns NoInformation.
        /// </summary>
        private Int32 CurrentConflictInformationLength
        {
            get
            {
                return Marshal.ReadInt32(channelInfo.MainView, CurrentConflictInformationLengthPosition);
            }

            set
            {
                Marshal.WriteInt32(channelInfo.MainView, CurrentConflictInformationLengthPosition, value);
            }
        }

        /// <summary>
        /// Byte count of the UTF-8 text in the device area, with the same meaning of 0 as the
        /// conflict length.
        /// </summary>
        private Int32 CurrentDeviceInformationLength
        {
            get
            {
                return Marshal.ReadInt32(channelInfo.MainView, CurrentDeviceInformationLengthPosition);
            }

            set
            {
                Marshal.WriteInt32(channelInfo.MainView, CurrentDeviceInformationLengthPosition, value);
            }
        }

        /// <summary>
        /// Manual-reset event that stays signaled from a WriteMessage until a ReadMessage empties
        /// the ring, so a reader can wait on it instead of polling.
        /// </summary>
        public EventWaitHandle SynchronizationHandle
        {
            get
            {
                return channelInfo.SynchronizationHandle;
            }
        }
        #endregion //Properties

        #region IReaderChannel methods

        /// <summary>
        /// Takes the oldest message out of the ring: GetRelatedSlotCount on the slot at
        /// NextReadSlot gives how many consecutive slots the message spans, those slot numbers are
        /// wrapped past the ring end and handed to ReadSlotsFromView to rebuild the fields, and the
        /// counter and read index then move past them. Only a reader channel may call it;
        /// NoMessages is returned when the ring is empty.
        /// </summary>
        public ChannelResult ReadMessage(out Int64 tickCount, out Int32 senderId, out Int32 messageId, out String message)
        {
            if (isDisposed == true)
            {
                throw new ObjectDisposedException("Channel");
            }
            if (channelInfo.IsWriter == true)
            {
                throw new InvalidOperationException("This is writer channel");
            }
            // AcquireMainMutex keeps waiting until it holds the lock, so a reader blocks while
            // another end holds it; the finally below releases it on every path, including
            // exceptions.
            AcquireMainMutex(ReadMessageString);
            try
            {
                // The out values are set before the empty check so the NoMessages return leaves
                // them at 0 and null.
                tickCount = 0;
                senderId = 0;
                messageId = 0;
                message = null;
                if (CurrentSlotCounter < 1)
                {
                    return ChannelResult.NoMessages;
                }
                // Header values come from another process, so they are range-checked before being
                // used as indices; an out-of-range value throws OverflowException.
                CheckInclusiveRange(CurrentSlotCounter);
                CheckExclusiveRange(NextReadSlot);
                Int32 numberOfSlots = channelInfo.SlotArea.GetRelatedSlotCount(channelInfo.MainView, HeaderLength, NextReadSlot);
                // A message must span at least one slot and no more slots than are occupied;
                // otherwise the read stops with an exception before the header is changed.
                if (numberOfSlots < 1)
                {
                    throw new ApplicationException("numberOfSlots is lower than 1");
                }
                if (numberOfSlots > CurrentSlotCounter)
                {
                    throw new ApplicationException("numberOfSlots is higher than currentSlotCounter");
                }
                // Builds the physical slot numbers, wrapping at the ring end: with SlotCount 8,
                // NextReadSlot 6 and 3 slots, the list is 6, 7, 0. One subtraction in
                // RemoveOverflowFromIndex is enough because NextReadSlot + numberOfSlots - 1 stays
                // below 2 × SlotCount.
                List<Int32> slotNumberWithoutOverflow = new List<Int32>(numberOfSlots);
                Int32 tempNextReadSlot = NextReadSlot;
                for (Int32 i = 0; i < numberOfSlots; i++)
                {
                    Int32 valueWithoutOverflow = RemoveOverflowFromIndex(tempNextReadSlot++);
                    slotNumberWithoutOverflow.Add(valueWithoutOverflow);
                    logger.Log(TraceLevel.Verbose, "{0}: slotNumberWithoutOverflow={1}", ReadMessageString, valueWithoutOverflow);
                }
                channelInfo.SlotArea.ReadSlotsFromView(channelInfo.MainView, HeaderLength, slotNumberWithoutOverflow,
                    out tickCount, out senderId, out messageId, out message);
                // Counter and read index move together by the slot count; in the example above the
                // counter drops by 3 and NextReadSlot becomes 9 - 8 = 1.
                DecrementCurrentSlotCounter(numberOfSlots);
                IncrementNextReadSlot(numberOfSlots);
                // The event is reset only when no slot remains, so a reader waiting on it still
                // wakes while older messages are queued.
                if (CurrentSlotCounter < 1)
                {
                    Boolean result = channelInfo.SynchronizationHandle.Reset();
                    logger.Log(TraceLevel.Verbose, "{0}: Resetting of SynchronizationHandle returned with {1}.",
                        ReadMessageString, result);
                }
                return ChannelResult.Success;
            }
            finally
            {
                ReleaseMainMutex(ReadMessageString);
            }
        }
        #endregion

        #region IWriterChannel methods

        /// <summary>
        /// Splits the message into slots with ConvertToSlots and writes them one after another
        /// under a single mutex hold, so a reader never sees part of a message, then signals the
        /// event. Only a writer channel may call it. A non-Success result from ConvertToSlots is
        /// returned before anything reaches shared memory. When the ring is full, WriteSlot drops
        /// the oldest whole message to make room.
        /// </summary>
        public ChannelResult WriteMessage(Int32 senderId, Int32 messageId, String message)
        {
            if (isDisposed == true)
            {
                throw new ObjectDisposedException("Channel");
            }
            if (channelInfo.IsWriter == false)
            {
                throw new InvalidOperationException("This is reader channel");
            }
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            // The lock is taken only after the argument checks, so those exceptions leave it
            // untouched.
            AcquireMainMutex(WriteMessageString);
            try
            {
                List<ChannelSlot> slots = new List<ChannelSlot>();
                ChannelResult result = channelInfo.SlotArea.ConvertToSlots(senderId, messageId, message, slots);
                if (result != ChannelResult.Success)
                {
                    logger.Log(TraceLevel.Verbose, "{0}: result={1}", WriteMessageString, result);
                    return result;
                }
                foreach (ChannelSlot channelSlot in slots)
                {
                    WriteSlot(channelSlot);
                }
                // Set only after all slots are in place; the event then stays signaled until
                // ReadMessage empties the ring.
                Boolean setResult = channelInfo.SynchronizationHandle.Set();
                logger.Log(TraceLevel.Verbose, "{0}: Setting of SynchronizationHandle returned with {1}.", WriteMessageString, setResult);
                logger.Log(TraceLevel.Verbose, "{0}: message={1}", WriteMessageString, message);
                return ChannelResult.Success;
            }
            finally
            {
                ReleaseMainMutex(WriteMessageString);
            }
        }

        /// <summary>
        /// Returns the conflict text stored by the reading end; only a writer channel may call it.
        /// The area starts right after the slot area.
        /// </summary>
        public ChannelResult ReadConflictInformation(out String information)
        {
            if (isDisposed == true)
            {
                throw new ObjectDisposedException("Channel");
            }
            if (channelInfo.IsWriter == false)
            {
                throw new InvalidOperationException("This is reader channel");
            }
            AcquireMainMutex(ReadConflictInformationString);
            try
            {
                information = null;
                // A stored length of 0, including one left by writing an empty string, reads as
                // NoInformation.
                if (CurrentConflictInformationLength < 1)
                {
                    logger.Log(TraceLevel.Verbose, "{0}: There is no conflict information to be read", ReadConflictInformationString);
                    return ChannelResult.NoInformation;
                }
                // The length comes from shared memory; a value above the area size would read past
                // the area, so it is rejected with an exception.
                if (CurrentConflictInformationLength > channelInfo.ConflictInformationLength)
                {
                    throw new ApplicationException("currentConflictInformationLength is higher than conflictInformationLength");
                }
                // Reads exactly the stored byte count rather than the whole area, so bytes left
                // over from a longer earlier text are ignored.
                ReadInformation(HeaderLength + channelInfo.SlotArea.Length,
                    CurrentConflictInformationLength, out information);
                return ChannelResult.Success;
            }
            finally
            {
                ReleaseMainMutex(ReadConflictInformationString);
            }
        }

        /// <summary>
        /// Stores conflict text for the writing end to read; only a reader channel may call it. The
        /// new text overwrites the area from its start, and the stored length changes only after
        /// WriteInformation succeeds, so text that is too long leaves the previous value readable.
        /// </summary>
        public ChannelResult WriteConflictInformation(String information)
        {
            if (isDisposed == true)
            {
                throw new ObjectDisposedException("Channel");
            }
            if (channelInfo.IsWriter == true)
            {
                throw new InvalidOperationException("This is writer channel");
            }
            if (information == null)
            {
                throw new ArgumentNullException("information");
            }
            AcquireMainMutex(WriteConflictInformationString);
            try
            {
                Int32 length;
                // The conflict area starts right after the slot area and holds at most
                // ConflictInformationLength bytes.
                ChannelResult result = WriteInformation(HeaderLength + channelInfo.SlotArea.Length,
                    channelInfo.ConflictInformationLength, information, out length);
                if (result != ChannelResult.Success)
                {
                    logger.Log(TraceLevel.Verbose, "{0}: result={1}", WriteConflictInformationString, result);
                    return result;
                }
                // The length is in UTF-8 bytes, not characters, which is the count ReadInformation
                // copies back.
                CurrentConflictInformationLength = length;
                logger.Log(TraceLevel.Verbose, "{0}: information={1}", WriteConflictInformationString, information);
                return ChannelResult.Success;
            }
            finally
            {
                ReleaseMainMutex(WriteConflictInformationString);
            }
        }

        /// <summary>
        /// Returns the device text from the area that follows the conflict area; only a writer
        /// channel may call it, with the same empty and length checks as ReadConflictInformation.
        /// </summary>
        public ChannelResult ReadDeviceInformation(out String information)
        {
            if (isDisposed == true)
            {
                throw new ObjectDisposedException("Channel");
            }
            if (channelInfo.IsWriter == false)
            {
                throw new InvalidOperationException("This is reader channel");
            }
            AcquireMainMutex(ReadDeviceInformationString);
            try
            {
                information = null;
                if (CurrentDeviceInformationLength < 1)
                {
                    logger.Log(TraceLevel.Verbose, "{0}: There is no device information to be read", ReadDeviceInformationString);
                    return ChannelResult.NoInformation;
                }
                if (CurrentDeviceInformationLength > channelInfo.DeviceInformationLength)
                {
                    throw new ApplicationException("currentDeviceInformationLength is higher than deviceInformationLength");
                }
                // Offset example: with a slot area of 1000 bytes and a conflict area of 256, the
                // device area starts at 36 + 1000 + 256 = 1292.
                ReadInformation(HeaderLength + channelInfo.SlotArea.Length + channelInfo.ConflictInformationLength,
                    CurrentDeviceInformationLength, out information);
                return ChannelResult.Success;
            }
            finally
            {
                ReleaseMainMutex(ReadDeviceInformationString);
            }
        }

        /// <summary>
        /// Stores device text for the writing end; only a reader channel may call it, and as with
        /// conflict text the length is stored only after a successful copy.
        /// </summary>
        public ChannelResult WriteDeviceInformation(String information)
        {
            if (isDisposed == true)
            {
                throw new ObjectDisposedException("Channel");
            }
            if (channelInfo.IsWriter == true)
            {
                throw new InvalidOperationException("This is writer channel");
            }
            if (information == null)
            {
                throw new ArgumentNullException("information");
            }
            AcquireMainMutex(WriteDeviceInformationString);
            try
            {
                Int32 length;
                ChannelResult result = WriteInformation(HeaderLength + channelInfo.SlotArea.Length + channelInfo.ConflictInformationLength,
                    channelInfo.DeviceInformationLength, information, out length);
                if (result != ChannelResult.Success)
                {
                    logger.Log(TraceLevel.Verbose, "{0}: result={1}", WriteDeviceInformationString, result);
                    return result;
                }
                CurrentDeviceInformationLength = length;
                logger.Log(TraceLevel.Verbose, "{0}: information={1}", WriteDeviceInformationString, information);
                return ChannelResult.Success;
            }
            finally
            {
                ReleaseMainMutex(WriteDeviceInformationString);
            }
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Puts one slot at NextWrittenSlot. When every slot is occupied, the oldest message is
        /// dropped first, so the counter is below SlotCount before it is incremented. Example with
        /// SlotCount 4, all full, NextReadSlot and NextWrittenSlot both 2 and a 2-slot message at
        /// 2: the drop leaves counter 2 and NextReadSlot 0, then the slot goes to 2,
        /// NextWrittenSlot becomes 3 and the counter 3.
        /// </summary>
        private void WriteSlot(ChannelSlot channelSlot)
        {
            if (channelSlot == null)
            {
                throw new ArgumentNullException("channelSlot");
            }
            if (CurrentSlotCounter >= channelInfo.SlotCount)
            {
                RemoveNextMessage();
            }
            CheckExclusiveRange(NextWrittenSlot);
            // The write index and counter move only after the slot content is in place.
            channelInfo.SlotArea.WriteSlotToView(channelInfo.MainView, HeaderLength, NextWrittenSlot, channelSlot);
            IncrementNextWrittenSlot();
            IncrementCurrentSlotCounter();
        }

        /// <summary>
        /// Discards the whole message at NextReadSlot by moving the counter and read index past all
        /// of its slots, and logs it as lost. If the message claims more slots than are occupied,
        /// DecrementCurrentSlotCounter throws before the read index moves.
        /// </summary>
        private void RemoveNextMessage()
        {
            CheckExclusiveRange(NextReadSlot);
            Int32 numberOfSlots = channelInfo.SlotArea.GetRelatedSlotCount(channelInfo.MainView, HeaderLength, NextReadSlot);
            if (numberOfSlots < 1)
            {
                throw new ApplicationException("numberOfSlots is lower than 1");
            }
            logger.Log(TraceLevel.Warning, "Next message starting at position {0} is lost (length={1})", NextReadSlot, numberOfSlots);
            DecrementCurrentSlotCounter(numberOfSlots);
            IncrementNextReadSlot(numberOfSlots);
        }

        /// <summary>
        /// Wraps an index that passed the ring end by subtracting SlotCount once: with SlotCount 8,
        /// 9 becomes 1 and 7 stays 7. Callers pass values below 2 × SlotCount, so one subtraction
        /// brings them into range.
        /// </summary>
        private Int32 RemoveOverflowFromIndex(Int32 originalValue)
        {
            if (originalValue < channelInfo.SlotCount)
            {
                return originalValue;
            }
            Int32 valueWithoutOverflow = originalValue - channelInfo.SlotCount;
            logger.Log(TraceLevel.Verbose, "RemoveOverflowFromIndex: valueWithoutOverflow={0}", valueWithoutOverflow);
            return valueWithoutOverflow;
        }

        /// <summary>
        /// Each counter and index change computes the new value first and range-checks it before
        /// storing, so an out-of-range result throws and the shared header keeps its old value.
        /// </summary>
        private void IncrementCurrentSlotCounter()
        {
            Int32 tempCurrentSlotCounter = CurrentSlotCounter + 1;
            CheckInclusiveRange(tempCurrentSlotCounter);
            CurrentSlotCounter = tempCurrentSlotCounter;
            logger.Log(TraceLevel.Verbose, "IncrementCurrentSlotCounter: counter={0}", CurrentSlotCounter);
        }

        private void DecrementCurrentSlotCounter(Int32 decrement)
        {
            Int32 tempCurrentSlotCounter = CurrentSlotCounter - decrement;
            CheckInclusiveRange(tempCurrentSlotCounter);
            CurrentSlotCounter = tempCurrentSlotCounter;
            logger.Log(TraceLevel.Verbose, "DecrementCurrentSlotCounter: counter={0}", CurrentSlotCounter);
        }

        /// <summary>
        /// Advances the write index by one slot, so SlotCount wraps to 0.
        /// </summary>
        private void IncrementNextWrittenSlot()
        {
            Int32 tempNextWrittenSlot = RemoveOverflowFromIndex(NextWrittenSlot + 1);
            CheckExclusiveRange(tempNextWrittenSlot);
            NextWrittenSlot = tempNextWrittenSlot;
            logger.Log(TraceLevel.Verbose, "IncrementNextWrittenSlot: slot={0}", NextWrittenSlot);
        }

        /// <summary>
        /// Advances the read index by a message's slot count, which never exceeds the occupied
        /// count and so never exceeds SlotCount.
        /// </summary>
        private void IncrementNextReadSlot(Int32 increment)
        {
            Int32 tempNextReadSlot = RemoveOverflowFromIndex(NextReadSlot + increment);
            CheckExclusiveRange(tempNextReadSlot);
            NextReadSlot = tempNextReadSlot;
            logger.Log(TraceLevel.Verbose, "IncrementNextReadSlot: slot={0}", NextReadSlot);
        }

        /// <summary>
        /// Accepts 0..SlotCount, the range of the slot counter, which equals SlotCount when the
        /// ring is full.
        /// </summary>
        private void CheckInclusiveRange(Int32 value)
        {
            if (value < 0 || value > channelInfo.SlotCount)
            {
                throw new OverflowException();
            }
        }

        /// <summary>
        /// Accepts 0..SlotCount-1, the range of a slot index.
        /// </summary>
        private void CheckExclusiveRange(Int32 value)
        {
            CheckInclusiveRange(value);
            if (value == channelInfo.SlotCount)
            {
                throw new OverflowException();
            }
        }

        /// <summary>
        /// Copies informationLength bytes starting at MainView plus the offset into a new array and
        /// decodes them as UTF-8; the callers have already checked the length against the area
        /// size.
        /// </summary>
        private void ReadInformation(Int32 informationAreaOffset, Int32 informationLength, out String information)
        {
            if (informationAreaOffset < 0)
            {
                throw new ArgumentOutOfRangeException("informationAreaOffset");
            }
            logger.Log(TraceLevel.Verbose, "{0}: informationLength={1}", "ReadInformation", informationLength);
            Byte[] informationBytes = new Byte[informationLength];
            IntPtr informationPtr = new IntPtr(channelInfo.MainView.ToInt64() + informationAreaOffset);
            Marshal.Copy(informationPtr, informationBytes, 0, informationLength);
            information = Encoding.UTF8.GetString(informationBytes);
            logger.Log(TraceLevel.Verbose, "{0}: information={1}", "ReadInformation", information);
        }

        /// <summary>
        /// Encodes the text as UTF-8 and copies it into the area only if the byte count fits; the
        /// byte count can exceed the character count, since a character such as é takes two bytes.
        /// The out length is set in both outcomes, but callers store it only on Success.
        /// </summary>
        private ChannelResult WriteInformation(Int32 informationAreaOffset, Int32 maximumInformationLength,
            String information, out Int32 informationLength)
        {
            if (informationAreaOffset < 0)
            {
                throw new ArgumentOutOfRangeException("informationAreaOffset");
            }
            Byte[] informationBytes = Encoding.UTF8.GetBytes(information);
            informationLength = informationBytes.Length;
            if (informationLength > maximumInformationLength)
            {
                logger.Log(TraceLevel.Warning, "Channel information is too long ({0} -> {1} bytes)", information, informationLength);
                return ChannelResult.InformationTooLong;
            }
            IntPtr informationPtr = new IntPtr(channelInfo.MainView.ToInt64() + informationAreaOffset);
            Marshal.Copy(informationBytes, 0, informationPtr, informationLength);
            return ChannelResult.Success;
        }

        /// <summary>
        /// After the mutex is held, the semaphore, when set, is taken as well, and the method
        /// returns only with both held.
        /// </summary>
        private void AcquireMainMutex(String functionName)
        {
            Boolean result;
            // Waits in one-second steps until the mutex is held and logs each timeout, so it never
            // returns without ownership. If another process exited while holding the mutex,
            // WaitOne throws AbandonedMutexException with ownership granted: that counts as held.
            do
            {
                try
                {
                    result = channelInfo.MainMutex.WaitOne(1000, false);
                }
                catch (AbandonedMutexException)
                {
                    result = true;
                }
                // The semaphore is taken only after the mutex; ReleaseMainMutex gives them back in
                // reverse order.
                if (result == true && channelInfo.MainSemaphore != null)
                {
                    channelInfo.MainSemaphore.Acquire();
                }
                if (result == false)
                {
                    logger.Log(TraceLevel.Verbose, "{0}: Failed to acquire MainMutex, try again", functionName);
                }
            }
            while (result != true);
        }

        /// <summary>
        /// Releases in the reverse order of AcquireMainMutex, semaphore first and then the mutex;
        /// Mutex.ReleaseMutex requires the thread that acquired the mutex.
        /// </summary>
        private void ReleaseMainMutex(String functionName)
        {
            if (channelInfo.MainSemaphore != null)
            {
                channelInfo.MainSemaphore.Release();
            }
            channelInfo.MainMutex.ReleaseMutex();
        }
        #endregion

        #region IDisposable methods

        /// <summary>
        /// Releases the handles and view and suppresses finalization; a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes the event, view and mapping while holding the main mutex, then releases it and
        /// closes the mutex itself last, since the release still needs it. Any exception during
        /// cleanup is swallowed and the channel is marked disposed regardless, so disposal never
        /// throws. Dispose and the finalizer take this same path.
        /// </summary>
        protected virtual void Dispose(Boolean disposeManaged)
        {
            if (isDisposed == true)
            {
                return;
            }
            try
            {
                AcquireMainMutex("Dispose");
                channelInfo.CloseSynchronizationHandle();
                channelInfo.CloseMainView();
                channelInfo.CloseFileMapping();
                ReleaseMainMutex("Dispose");
                channelInfo.CloseMainMutex();
            }
            catch
            {
            }
            finally
            {
                isDisposed = true;
            }
        }

        /// <summary>
        /// Runs the same cleanup when Dispose was not called.
        /// </summary>
        ~Channel()
        {
            Dispose(false);
        }
        #endregion

        #region Static logger helpers
        /// <summary>
        /// Logs an object's security descriptor in SDDL form, then each access rule numbered with a
        /// C suffix and each audit rule with an A suffix, with identities given as NTAccount names.
        /// </summary>
        private static void LogCommonObjectSecurity(CommonObjectSecurity info)
        {
            // Looked up by name and passed to GetAccessRules and GetAuditRules, which translate
            // identities to this type.
            Type identityType = Type.GetType("System.Security.Principal.NTAccount");

            logger.Log(TraceLevel.Verbose, info.GetSecurityDescriptorSddlForm(AccessControlSections.All));

            AuthorizationRuleCollection accessRules = info.GetAccessRules(true, true, identityType);
            Int32 i = 1;
            foreach (AuthorizationRule rule in accessRules)
            {
                String s = i + "C.   " + rule.IdentityReference.Value + ";" + rule.InheritanceFlags + ";" +
                    rule.IsInherited + ";" + rule.PropagationFlags;
                logger.Log(TraceLevel.Verbose, s);
                ++i;
            }
            AuthorizationRuleCollection auditRules = info.GetAuditRules(true, true, identityType);
            i = 1;
            foreach (AuthorizationRule rule in auditRules)
            {
                String s = i + "A.   " + rule.IdentityReference.Value + ";" + rule.InheritanceFlags + ";" +
                    rule.IsInherited + ";" + rule.PropagationFlags;
                logger.Log(TraceLevel.Verbose, s);
                ++i;
            }
        }

        /// <summary>
        /// Labels the dump as the mutex's before logging its descriptor.
        /// </summary>
        private static void LogMutexSecurity(MutexSecurity info)
        {
            logger.Log(TraceLevel.Verbose, "MUTANT");
            LogCommonObjectSecurity(info);
        }

        /// <summary>
        /// Labels the dump as the event's before logging its descriptor.
        /// </summary>
        private static void LogEventWaitHandleSecurity(EventWaitHandleSecurity info)
        {
            logger.Log(TraceLevel.Verbose, "EVENT");
            LogCommonObjectSecurity(info);
        }
        #endregion

        #region Service methods

        /// <summary>
        /// Builds a new channel: validates sizes and name, whose checks throw, then inside the try
        /// creates the named mutex, takes it, grants BuiltinUsers access to mutex and event,
        /// creates the event and a section of 36 + slot area + conflict + device bytes, writes the
        /// header and releases the mutex. Once taken, the mutex keeps openers waiting until the
        /// header is written.
        /// </summary>
        internal static Channel CreateChannel(IWin32Kernel32Dll win32Api, Boolean isWriter,
            Int32 messageCount, Int32 messageLength, Int32 conflictInformationLength,
            Int32 deviceInformationLength, String channelName)
        {
            if (win32Api == null)
            {
                throw new ArgumentNullException("win32Api");
            }
            if (messageCount < 1)
            {
                throw new ArgumentOutOfRangeException("messageCount");
            }
            if (messageLength < 1)
            {
                throw new ArgumentOutOfRangeException("messageLength");
            }
            if (conflictInformationLength < 0)
            {
                throw new ArgumentOutOfRangeException("conflictInformationLength");
            }
            if (deviceInformationLength < 0)
            {
                throw new ArgumentOutOfRangeException("deviceInformationLength");
            }
            if (String.IsNullOrEmpty(channelName) == true)
            {
                throw new ArgumentException("channelName is null or empty");
            }
            logger.Log(TraceLevel.Verbose, "{0}: writer={1}; count={2}; length={3}; conflict={4}; device={5}; name={6}", "CreateChannel",
                isWriter, messageCount, messageLength, conflictInformationLength, deviceInformationLength, channelName);
            ChannelInfo channelInfo = new ChannelInfo(win32Api, isWriter, true);
            Boolean isMainMutexAcquired = false;
            try
            {
                logger.Log(TraceLevel.Verbose, "{0}: MainMutex is being created...", "CreateChannel");
                // Created without initial ownership and taken further below, after the
                // access-control logging.
                channelInfo.MainMutex = new Mutex(false, channelName + MainMutexNameExt);
                if (IsMono)
                {
                    // Created taken, so that an opener waits until the header is written; one left
                    // by a process that ended without closing it is taken as well.
                    channelInfo.MainSemaphore = Semaphore.CreateSemaphore(win32Api, IntPtr.Zero, 0, 1, channelName + MainMutexNameExt);
                    while (channelInfo.MainSemaphore.Acquire(0))
                    {
                    }
                }
                logger.Log(TraceLevel.Verbose, "CreateChannel: MainMutex is created");

                try
                {
                    LogMutexSecurity(channelInfo.MainMutex.GetAccessControl());
                }
                catch (PlatformNotSupportedException)
                {
                    // Mono: named mutexes and events carry no access control; the channel works without it.
                }

                logger.Log(TraceLevel.Verbose, "{0}: MainMutex is being acquired...", "CreateChannel");
                try
                {
                    // Waits with no timeout until the mutex is free.
                    channelInfo.MainMutex.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                    // Held all the same: a process that ended holding it leaves it to this one.
                }
                isMainMutexAcquired = true;
                logger.Log(TraceLevel.Verbose, "{0}: MainMutex is acquired", "CreateChannel");

                //add new rules to MainMutex
                SecurityIdentifier identity = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                // Grants BuiltinUsers exactly Modify, ReadPermissions and Synchronize, the rights
                // OpenChannel asks for, so processes under other accounts in that group can open
                // and wait on the mutex.
                try
                {
                    MutexSecurity mutexSecurity = channelInfo.MainMutex.GetAccessControl();
                    MutexRights saferMutexRights = MutexRights.Modify | MutexRights.ReadPermissions | MutexRights.Synchronize;
                    MutexAccessRule mutexAccessRule = new MutexAccessRule(identity, saferMutexRights, AccessControlType.Allow);
                    mutexSecurity.AddAccessRule(mutexAccessRule);
                    channelInfo.MainMutex.SetAccessControl(mutexSecurity);

                    LogMutexSecurity(channelInfo.MainMutex.GetAccessControl());
                }
                catch (PlatformNotSupportedException)
                {
                    // Mono: named mutexes and events carry no access control; the channel works without it.
                }

                //sync handle
                channelInfo.SynchronizationHandle = new EventWaitHandle(false, EventResetMode.ManualReset, channelName + SynchronizationHandleNameExt);
                
                // The event starts non-signaled; the same three rights are granted to BuiltinUsers
                // to match what OpenChannel requests for it.
                try
                {
                    LogEventWaitHandleSecurity(channelInfo.SynchronizationHandle.GetAccessControl());

                    EventWaitHandleSecurity eventWaitHandleSecurity = channelInfo.SynchronizationHandle.GetAccessControl();
                    EventWaitHandleRights mutexRights = EventWaitHandleRights.Modify | EventWaitHandleRights.ReadPermissions | EventWaitHandleRights.Synchronize;
                    EventWaitHandleAccessRule synchronizationHandleAccessRule = new EventWaitHandleAccessRule(identity, mutexRights, AccessControlType.Allow);
                    eventWaitHandleSecurity.AddAccessRule(synchronizationHandleAccessRule);
                    channelInfo.SynchronizationHandle.SetAccessControl(eventWaitHandleSecurity);

                    LogEventWaitHandleSecurity(channelInfo.SynchronizationHandle.GetAccessControl());
                }
                catch (PlatformNotSupportedException)
                {
                    // Mono: named mutexes and events carry no access control; the channel works without it.
                }

                //slot definition
                channelInfo.SlotArea = new ChannelSlotArea(messageCount, messageLength);

                //file mapping
                Int32 slotAreaLength = channelInfo.SlotArea.Length;
                // Example: a 4096-byte slot area with 128 bytes of conflict and 64 of device space
                // gives 36 + 4096 + 128 + 64 = 4324 bytes.
                Int32 fileMappingLength = HeaderLength + slotAreaLength + conflictInformationLength + deviceInformationLength;
                logger.Log(TraceLevel.Verbose, "{0}: slotAreaLength={1}; fileMappingLength={2}", "CreateChannel",
                    slotAreaLength, fileMappingLength);
                IntPtr fileMappingPtr;
                // Each handle and pointer goes into channelInfo right after it is obtained, so the
                // catch below can close whatever exists.
                win32Api.CliCreateFileMapping(Win32Page.ReadWrite, fileMappingLength, channelName + FileMappingNameExt, out fileMappingPtr);
                channelInfo.FileMapping = fileMappingPtr;
                IntPtr mainViewPtr;
                win32Api.CliMapViewOfFile(channelInfo.FileMapping, Win32FileMap.Write, 0, 0, out mainViewPtr);
                channelInfo.MainView = mainViewPtr;
                // Sizes first, then every live counter and length at 0, so the ring starts empty
                // and both information areas read as NoInformation.
                Marshal.WriteInt32(channelInfo.MainView, MaximumSlotNumberPosition, messageCount);
                Marshal.WriteInt32(channelInfo.MainView, MaximumSlotContentLengthPosition, messageLength);
                Marshal.WriteInt32(channelInfo.MainView, MaximumConflictInformationLengthPosition, conflictInformationLength);
                Marshal.WriteInt32(channelInfo.MainView, MaximumDeviceInformationLengthPosition, deviceInformationLength);
                Marshal.WriteInt32(channelInfo.MainView, CurrentSlotCounterPosition, 0);
                Marshal.WriteInt32(channelInfo.MainView, NextWrittenSlotPosition, 0);
                Marshal.WriteInt32(channelInfo.MainView, NextReadSlotPosition, 0);
                Marshal.WriteInt32(channelInfo.MainView, CurrentConflictInformationLengthPosition, 0);
                Marshal.WriteInt32(channelInfo.MainView, CurrentDeviceInformationLengthPosition, 0);
                // The creator keeps its own copies of the sizes; openers load theirs from the
                // header written above.
                channelInfo.SlotCount = messageCount;
                channelInfo.SlotContentLength = messageLength;
                channelInfo.ConflictInformationLength = conflictInformationLength;
                channelInfo.DeviceInformationLength = deviceInformationLength;

                logger.Log(TraceLevel.Verbose, "{0}: MainMutex is being released...", "CreateChannel");
                // Released in the reverse order of taking, semaphore then mutex, as
                // ReleaseMainMutex does.
                if (IsMono)
                {
                    channelInfo.MainSemaphore.Release();
                }
                channelInfo.MainMutex.ReleaseMutex();
                isMainMutexAcquired = false;
                logger.Log(TraceLevel.Verbose, "{0}: MainMutex is released", "CreateChannel");
                // The private constructor rechecks every handle and size and throws if one is
                // missing; that throw is caught below as well and turns into null.
                return new Channel(channelInfo);
            }
            catch (Exception argh)
            {
                // On any failure, whatever was opened is closed and null is returned instead of an
                // exception, so callers must check for null. A mutex still held is released first,
                // so openers get it.
                if (isMainMutexAcquired == true)
                {
                    if (IsMono)
                    {
                        channelInfo.MainSemaphore.Release();
                    }
                    channelInfo.MainMutex.ReleaseMutex();
                }
                channelInfo.CloseMainMutex();
                channelInfo.CloseSynchronizationHandle();
                channelInfo.CloseMainView();
                channelInfo.CloseFileMapping();
                logger.Log(TraceLevel.Error, argh.ToString());
                return null;
            }
        }

        /// <summary>
        /// Attaches to a channel made by CreateChannel with the same name: opens the mutex and
        /// event with Modify, ReadPermissions and Synchronize rights, maps the section and rebuilds
        /// the layout from the header sizes. On Mono the named semaphore carries the cross-process
        /// locking, and the mutex and event are new unnamed ones local to this end. Returns null
        /// when an object is missing or another step fails.
        /// </summary>
        internal static Channel OpenChannel(IWin32Kernel32Dll win32Api, Boolean isWriter, String channelName)
        {
            if (win32Api == null)
            {
                throw new ArgumentNullException("win32Api");
            }
            if (String.IsNullOrEmpty(channelName) == true)
            {
                throw new ArgumentException("channelName is null or empty");
            }
            logger.Log(TraceLevel.Verbose, "{0}: writer={1}; name={2}", "OpenChannel", isWriter, channelName);
            ChannelInfo channelInfo = new ChannelInfo(win32Api, isWriter, false);
            Boolean isMainMutexAcquired = false;
            try
            {
                //mutex
                MutexRights mutexRights = MutexRights.Modify | MutexRights.ReadPermissions | MutexRights.Synchronize;
                logger.Log(TraceLevel.Verbose, "{0}: MainMutex is being opened...", "OpenChannel");
                if (IsMono)
                {
                    channelInfo.MainSemaphore = Semaphore.OpenSemaphore(win32Api, channelName + MainMutexNameExt);
                }
                channelInfo.MainMutex = IsMono ? new Mutex(false) : Mutex.OpenExisting(channelName + MainMutexNameExt, mutexRights);
                logger.Log(TraceLevel.Verbose, "{0}: MainMutex is opened", "OpenChannel");
                try
                {
                    LogMutexSecurity(channelInfo.MainMutex.GetAccessControl());
                }
                catch (PlatformNotSupportedException)
                {
                    // Mono: named mutexes and events carry no access control; the channel works without it.
                }

                logger.Log(TraceLevel.Verbose, "{0}: MainMutex is being acquired...", "OpenChannel");
                try
                {
                    channelInfo.MainMutex.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                    // Held all the same: a process that ended holding it leaves it to this one.
                }
                // The semaphore is taken after the mutex, as in AcquireMainMutex; CreateChannel
                // holds it until its header is written.
                if (IsMono)
                {
                    channelInfo.MainSemaphore.Acquire();
                }
                isMainMutexAcquired = true;
                logger.Log(TraceLevel.Verbose, "{0}: MainMutex is acquired", "OpenChannel");

                //synchronization handle
                EventWaitHandleRights synchronizationHandleRights = EventWaitHandleRights.Modify | EventWaitHandleRights.ReadPermissions | EventWaitHandleRights.Synchronize;
                // On Mono this unnamed event is private to this end, so a WriteMessage in another
                // process does not signal it.
                channelInfo.SynchronizationHandle = IsMono ? new EventWaitHandle(false, EventResetMode.ManualReset)
                    : EventWaitHandle.OpenExisting(channelName + SynchronizationHandleNameExt, synchronizationHandleRights);
                try
                {
                    LogEventWaitHandleSecurity(channelInfo.SynchronizationHandle.GetAccessControl());
                }
                catch (PlatformNotSupportedException)
                {
                    // Mono: named mutexes and events carry no access control; the channel works without it.
                }

                //file mapping
                IntPtr fileMappingPtr;
                win32Api.CliOpenFileMapping(Win32FileMap.Write, true, channelName + FileMappingNameExt, out fileMappingPtr);
                channelInfo.FileMapping = fileMappingPtr;
                IntPtr mainViewPtr;
                win32Api.CliMapViewOfFile(channelInfo.FileMapping, Win32FileMap.Write, 0, 0, out mainViewPtr);
                channelInfo.MainView = mainViewPtr;
                // The four sizes come from the creator's header; the live counters are not copied,
                // because the properties read them from shared memory on each use.
                channelInfo.SlotCount = Marshal.ReadInt32(channelInfo.MainView, MaximumSlotNumberPosition);
                channelInfo.SlotContentLength = Marshal.ReadInt32(channelInfo.MainView, MaximumSlotContentLengthPosition);
                channelInfo.ConflictInformationLength = Marshal.ReadInt32(channelInfo.MainView, MaximumConflictInformationLengthPosition);
                channelInfo.DeviceInformationLength = Marshal.ReadInt32(channelInfo.MainView, MaximumDeviceInformationLengthPosition);
                // Built from the creator's slot count and content length, the same inputs
                // CreateChannel passed, since every area offset is computed from SlotArea.Length.
                channelInfo.SlotArea = new ChannelSlotArea(channelInfo.SlotCount, channelInfo.SlotContentLength);

                logger.Log(TraceLevel.Verbose, "{0}: MainMutex is being released...", "OpenChannel");
                if (IsMono)
                {
                    channelInfo.MainSemaphore.Release();
                }
                channelInfo.MainMutex.ReleaseMutex();
                isMainMutexAcquired = false;
                logger.Log(TraceLevel.Verbose, "{0}: MainMutex is released", "OpenChannel");
                return new Channel(channelInfo);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                // WaitHandleCannotBeOpenedException means the named mutex or event does not exist;
                // this case is logged as a warning rather than an error.
                // A mutex still held is released first, so the creator and later openers get it.
                if (isMainMutexAcquired == true)
                {
                    if (IsMono)
                    {
                        channelInfo.MainSemaphore.Release();
                    }
                    channelInfo.MainMutex.ReleaseMutex();
                }
                channelInfo.CloseMainMutex();
                channelInfo.CloseSynchronizationHandle();
                channelInfo.CloseMainView();
                channelInfo.CloseFileMapping();
                logger.Log(TraceLevel.Warning, "{0}: does not exist (writer={1};name={2})", "OpenChannel", isWriter, channelName);
                return null;
            }
            catch (Exception argh)
            {
                // Any other failure gets the same cleanup but is logged as an error with the full
                // exception text.
                if (isMainMutexAcquired == true)
                {
                    if (IsMono)
                    {
                        channelInfo.MainSemaphore.Release();
                    }
                    channelInfo.MainMutex.ReleaseMutex();
                }
                channelInfo.CloseMainMutex();
                channelInfo.CloseSynchronizationHandle();
                channelInfo.CloseMainView();
                channelInfo.CloseFileMapping();
                logger.Log(TraceLevel.Error, argh.ToString());
                return null;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Reachable only through CreateChannel and OpenChannel; rejects a ChannelInfo that lacks a
        /// handle, view or slot area or holds an impossible size, then logs the sizes and the
        /// current header state seen by this end.
        /// </summary>
        private Channel(ChannelInfo channelInfo)
        {
            if (channelInfo == null)
            {
                throw new ArgumentNullException("channelInfo");
            }
            if (channelInfo.MainMutex == null)
            {
                throw new ArgumentNullException("channelInfo.MainMutex");
            }
            if (channelInfo.SynchronizationHandle == null)
            {
                throw new ArgumentNullException("channelInfo.SynchronizationHandle");
            }
            if (channelInfo.FileMapping == IntPtr.Zero)
            {
                throw new ArgumentException("channelInfo.FileMapping");
            }
            if (channelInfo.MainView == IntPtr.Zero)
            {
                throw new ArgumentException("channelInfo.MainView");
            }
            if (channelInfo.SlotCount < 1)
            {
                throw new ArgumentOutOfRangeException("channelInfo.SlotCount");
            }
            if (channelInfo.SlotContentLength < 1)
            {
                throw new ArgumentOutOfRangeException("channelInfo.SlotContentLength");
            }
            if (channelInfo.ConflictInformationLength < 0)
            {
                throw new ArgumentOutOfRangeException("channelInfo.ConflictInformationLength");
            }
            if (channelInfo.DeviceInformationLength < 0)
            {
                throw new ArgumentOutOfRangeException("channelInfo.DeviceInformationLength");
            }
            if (channelInfo.SlotArea == null)
            {
                throw new ArgumentNullException("channelInfo.SlotArea");
            }
            this.channelInfo = channelInfo;
            isDisposed = false;
            logger.Log(TraceLevel.Info, "slot count = {0}", this.channelInfo.SlotCount);
            logger.Log(TraceLevel.Info, "slot content length = {0}", this.channelInfo.SlotContentLength);
            logger.Log(TraceLevel.Info, "conflict information length = {0}", this.channelInfo.ConflictInformationLength);
            logger.Log(TraceLevel.Info, "device information length = {0}", this.channelInfo.DeviceInformationLength);
            logger.Log(TraceLevel.Info, "current slot counter = {0}", CurrentSlotCounter);
            logger.Log(TraceLevel.Info, "next written slot = {0}", NextWrittenSlot);
            logger.Log(TraceLevel.Info, "next read slot = {0}", NextReadSlot);
            logger.Log(TraceLevel.Info, "current conflict information length = {0}", CurrentConflictInformationLength);
            logger.Log(TraceLevel.Info, "current device information length = {0}", CurrentDeviceInformationLength);
        }
        #endregion
    }
}
