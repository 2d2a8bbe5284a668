/*
 * Maps whole channel messages onto a fixed number of equally sized slots inside a shared-memory
 * view. ConvertToSlots encodes a string as UTF-8 and splits it into ChannelSlot objects.
 * WriteSlotToView places one such slot in the area. GetRelatedSlotCount and ReadSlotsFromView find
 * a message and reassemble it from given slot numbers. Slot N lies at slotAreaOffset + N *
 * slotLength, and the caller passes the area's offset within the view on each call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Galrotro.LogEngine;

namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
    /// <summary>
    /// Represents the message slot area of a communication channel.
    /// </summary>
    internal class ChannelSlotArea
    {
        private readonly Logger logger;
        private readonly int slotCount;
        private readonly int slotContentLength;
        /// <summary>
        /// This is the stride between slots (header plus content length). It is fixed at
        /// construction and shared by every offset calculation here.
        /// </summary>
        private readonly int slotLength;

        #region Properties

        /// <summary>
        /// Total bytes the area needs in the view. For example, 4 slots with 100 content bytes each
        /// take 4 * 120 = 480.
        /// </summary>
        internal int Length { get; private set; }

        #endregion

        #region Methods

        internal ChannelResult ConvertToSlots(int senderId, int messageId, string message, IList<ChannelSlot> slots)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            if (slots == null)
            {
                throw new ArgumentNullException("slots");
            }

            // The list is cleared first, so when MessageTooLong is returned the caller gets an
            // empty list.
            slots.Clear();

            // convert the message string to an array of byte
            var position = 0;
            var content = Encoding.UTF8.GetBytes(message);
            var contentLength = content.Length;
            // The count is based on the encoded byte length, not the character count, so
            // multi-byte characters take extra room.
            var messageSlotCount = ChannelSlot.GetSlotCount(contentLength, slotContentLength);

            // check if the converted message can be files in all slots of this message slot area
            if (messageSlotCount > slotCount)
            {
                logger.Log(TraceLevel.Warning, "Channel message is too long ({0} -> {1} bytes)", message, contentLength);

                return ChannelResult.MessageTooLong;
            }

            // add the slot(s) to the slot list
            for (var slotNumber = 0; slotNumber < messageSlotCount; slotNumber++)
            {
                // Each slot receives the length still remaining from its position. For 250 bytes
                // and 100-byte slots, three slots hold 250, 150 and 50 and start at positions 0,
                // 100 and 200. The two lines after this one advance both values for the next slot.
                var slot = new ChannelSlot(senderId, messageId, contentLength, slotContentLength, content, position);
                slots.Add(slot);

                logger.Log(TraceLevel.Verbose, "ConvertToSlots: sender={0}; message={1}; total={2}; max={3}; range={4}", senderId, messageId, contentLength, slotContentLength, position);

                contentLength -= slotContentLength;
                position += slotContentLength;
            }

            return ChannelResult.Success;
        }

        internal int GetRelatedSlotCount(IntPtr mainView, int slotAreaOffset, int currentSlotNumber)
        {
            if (mainView == IntPtr.Zero)
            {
                throw new ArgumentException("mainView");
            }

            if (slotAreaOffset < 0)
            {
                throw new ArgumentOutOfRangeException("slotAreaOffset");
            }

            if (currentSlotNumber < 0)
            {
                throw new ArgumentOutOfRangeException("currentSlotNumber");
            }

            // For example, area offset 64, slot 2 and a slot length of 120 give offset 64 + 240 =
            // 304.
            var slotOffset = slotAreaOffset + (currentSlotNumber * slotLength);

            // The result counts the current slot too. A stored length of 150 with 100-byte content
            // areas returns 2.
            var relatedCount = ChannelSlot.GetRelatedSlotCount(mainView, slotOffset, slotContentLength);

            logger.Log(TraceLevel.Verbose, "GetRelatedSlotCount: offset={0}; number={1}; count={2}", slotAreaOffset, currentSlotNumber, relatedCount);

            return relatedCount;
        }

        internal void ReadSlotsFromView(IntPtr mainView, int slotAreaOffset, IEnumerable<int> slotNumbers, out long tickCount, out int senderId, out int messageId, out string message)
        {
            if (mainView == IntPtr.Zero)
            {
                throw new ArgumentException("mainView");
            }

            if (slotAreaOffset < 0)
            {
                throw new ArgumentOutOfRangeException("slotAreaOffset");
            }

            if (slotNumbers == null)
            {
                throw new ArgumentNullException("slotNumbers");
            }

            tickCount = 0;
            senderId = 0;
            messageId = 0;

            var isFirstReadSlot = true;
            var contentLength = 0;
            byte[] concatenatedContent = null;
            var position = 0;

            // Slot numbers are read in the order given and need not be adjacent, because each is
            // located by its own offset. The order must follow the order in which the message was
            // split.
            foreach (var slotNumber in slotNumbers)
            {
                var slotOffset = slotAreaOffset + (slotNumber * slotLength);

                var currentSlot = ChannelSlot.ReadFromView(mainView, slotOffset, slotContentLength);

                // The first slot supplies the header values and the total length, and the
                // reassembly buffer is sized to that total.
                if (isFirstReadSlot)
                {
                    tickCount = currentSlot.TickCount;
                    senderId = currentSlot.SenderId;
                    messageId = currentSlot.MessageId;
                    // A stored total of zero is accepted here, because ConvertToSlots can
                    // produce a zero-length message from an empty string.
                    contentLength = currentSlot.RealContentLength;

                    if (contentLength < 0)
                    {
                        throw new ApplicationException("totalContentLength is lower than 0");
                    }

                    concatenatedContent = new byte[contentLength];
                    isFirstReadSlot = false;
                }

                // Each later slot must hold exactly the length left after the slots before it, for
                // example 250, then 150, then 50. Any other value throws.
                if (currentSlot.RealContentLength != contentLength)
                {
                    throw new ApplicationException("currentSlot.RealContentLength is wrong");
                }

                currentSlot.CopyToArray(concatenatedContent, position);

                contentLength -= slotContentLength;
                position += slotContentLength;
            }

            // An empty sequence of slot numbers reads nothing and ends in an ArgumentException
            // instead of producing a message.
            if (isFirstReadSlot)
            {
                throw new ArgumentException("slotNumbers");
            }

            // The buffer is exactly the total length, so the zero padding of the last slot is not
            // decoded.
            message = Encoding.UTF8.GetString(concatenatedContent);

            logger.Log(TraceLevel.Verbose, "ReadSlotsFromView: message={0}", message);
        }

        internal void WriteSlotToView(IntPtr mainView, int slotAreaOffset, int currentSlotNumber, ChannelSlot currentSlot)
        {
            if (mainView == IntPtr.Zero)
            {
                throw new ArgumentException("mainView");
            }

            if (slotAreaOffset < 0)
            {
                throw new ArgumentOutOfRangeException("slotAreaOffset");
            }

            if (currentSlotNumber < 0)
            {
                throw new ArgumentOutOfRangeException("currentSlotNumber");
            }

            if (currentSlot == null)
            {
                throw new ArgumentNullException("currentSlot");
            }

            logger.Log(TraceLevel.Verbose, "WriteSlotToView: offset={0}; number={1}", slotAreaOffset, currentSlotNumber);

            // Uses the same offset rule as the read methods, so a slot written as number N is
            // found again under N.
            var slotOffset = slotAreaOffset + (currentSlotNumber * slotLength);
            currentSlot.WriteToView(mainView, slotOffset);
        }

        #endregion

        #region Constructors

        internal ChannelSlotArea(int slotCount, int slotContentLength)
        {
            if (slotCount < 1)
            {
                throw new ArgumentOutOfRangeException("slotCount");
            }

            if (slotContentLength < 1)
            {
                throw new ArgumentOutOfRangeException("slotContentLength");
            }

            const string basicCategory = "COMMUNICATION";
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Galrotro, basicCategory);
            this.slotCount = slotCount;
            this.slotContentLength = slotContentLength;
            // The slot length is derived from the content length through ChannelSlot, so this
            // class and ChannelSlot agree on the header size.
            slotLength = ChannelSlot.GetSlotLength(this.slotContentLength);

            Length = this.slotCount * slotLength;
        }

        #endregion
    }
}
