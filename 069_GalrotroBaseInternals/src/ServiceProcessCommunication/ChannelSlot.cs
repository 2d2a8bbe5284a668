/*
 * Reads and writes one fixed-size slot of a shared-memory channel. Each slot is a 20-byte header
 * followed by a content area of fixed length: an 8-byte tick count, then the sender ID, message ID
 * and remaining content length as 4-byte integers at offsets 8, 12 and 16. A message longer than
 * one content area is spread over several slots. The static helpers compute slot sizes and slot
 * counts from the length stored in a slot's header. Instances are built either from a byte range
 * of an encoded message or by reading a slot from the mapped view, and are written back with
 * WriteToView.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Galrotro.LogEngine;

namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
    internal class ChannelSlot
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Galrotro, "COMMUNICATION");

        /// <summary>
        /// The header is 20 bytes: 8 for the Int64 tick count plus three Int32 fields. Content
        /// starts directly after it.
        /// </summary>
        private const int HeaderLength = 20;
        private const int TickCountPosition = 0;
        private const int SenderIdPosition = 8;
        private const int MessageIdPosition = 12;
        private const int RealContentLengthPosition = 16;

        /// <summary>
        /// Every slot's content buffer has exactly this size, and any bytes past the copied share
        /// stay zero.
        /// </summary>
        private readonly int maximumContentLength;
        private readonly byte[] content;

        #region Properties

        internal long TickCount { get; private set; }

        internal int SenderId { get; private set; }

        internal int MessageId { get; private set; }

        /// <summary>
        /// This is the number of message bytes from this slot to the end of the message, not just
        /// this slot's share. The first slot holds the total, and a value above
        /// maximumContentLength means more slots follow.
        /// </summary>
        internal int RealContentLength { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// A slot's full size in the view is the header plus the content area, so a content length
        /// of 100 gives 120.
        /// </summary>
        internal static int GetSlotLength(int contentLength)
        {
            var slotLength = HeaderLength + contentLength;

            logger.Log(TraceLevel.Verbose, "GetSlotLength: length={0}", slotLength);

            return slotLength;
        }

        internal static int GetSlotCount(int realContentLength, int maximumContentLength)
        {
            if (realContentLength < 0)
            {
                throw new ArgumentOutOfRangeException("realContentLength");
            }

            if (maximumContentLength < 1)
            {
                throw new ArgumentOutOfRangeException("maximumContentLength");
            }

            // This is a ceiling division. For real 250 and max 100: 1 + 249 / 100 = 3 slots. For
            // real 200: 1 + 199 / 100 = 2. Any length from 0 up to max gives 1, so even an empty
            // message takes one slot.
            var slotCount = 1;

            if (realContentLength > maximumContentLength)
            {
                slotCount += (realContentLength - 1) / maximumContentLength;
            }

            logger.Log(TraceLevel.Verbose, "GetSlotCount: real={0}; max={1}; count={2}", realContentLength, maximumContentLength, slotCount);

            return slotCount;
        }

        internal static int GetRelatedSlotCount(IntPtr mainView, int slotOffset, int slotContentLength)
        {
            if (mainView == IntPtr.Zero)
            {
                throw new ArgumentException("mainView");
            }

            if (slotOffset < 0)
            {
                throw new ArgumentOutOfRangeException("slotOffset");
            }

            if (slotContentLength < 1)
            {
                throw new ArgumentOutOfRangeException("slotContentLength");
            }

            // Reads the remaining-length field of the slot at slotOffset. The count therefore
            // includes this slot and the ones after it that carry the rest of the same message.
            var relatedRealContentLength = Marshal.ReadInt32(mainView, slotOffset + RealContentLengthPosition);
            var relatedCount = GetSlotCount(relatedRealContentLength, slotContentLength);

            logger.Log(TraceLevel.Verbose, "GetRelatedSlotCount: offset={0}; length={1}; count={2}", slotOffset, slotContentLength, relatedCount);

            return relatedCount;
        }

        internal static ChannelSlot ReadFromView(IntPtr mainView, int slotOffset, int slotContentLength)
        {
            if (mainView == IntPtr.Zero)
            {
                throw new ArgumentException("mainView");
            }

            if (slotOffset < 0)
            {
                throw new ArgumentOutOfRangeException("slotOffset");
            }

            if (slotContentLength < 1)
            {
                throw new ArgumentOutOfRangeException("slotContentLength");
            }

            var senderId = Marshal.ReadInt32(mainView, slotOffset + SenderIdPosition);
            var messageId = Marshal.ReadInt32(mainView, slotOffset + MessageIdPosition);
            var realContentLength = Marshal.ReadInt32(mainView, slotOffset + RealContentLengthPosition);

            // Copies the whole content area from the view. The constructor then keeps only the
            // first min(realContentLength, slotContentLength) bytes in its own zero-filled buffer.
            var content = new byte[slotContentLength];
            var position = slotOffset + HeaderLength;
            var start = new IntPtr(mainView.ToInt64() + position);
            Marshal.Copy(start, content, 0, slotContentLength);

            var currentSlot = new ChannelSlot(senderId, messageId, realContentLength, slotContentLength, content, 0);
            // The tick count is not a constructor parameter, so it is set afterwards from the
            // first 8 bytes of the slot.
            currentSlot.TickCount = Marshal.ReadInt64(mainView, slotOffset);

            logger.Log(TraceLevel.Verbose, "ReadFromView: sender={0}; message={1}; length={2}; ticks={3}", senderId, messageId, realContentLength, currentSlot.TickCount);

            return currentSlot;
        }

        internal void WriteToView(IntPtr mainView, int slotOffset)
        {
            if (mainView == IntPtr.Zero)
            {
                throw new ArgumentException("mainView");
            }

            if (slotOffset < 0)
            {
                throw new ArgumentOutOfRangeException("slotOffset");
            }

            // Each write stamps the slot with the current local time in ticks and replaces any
            // earlier TickCount. ReadFromView later returns this value.
            var now = DateTime.Now;
            TickCount = now.Ticks;
            Marshal.WriteInt64(mainView, slotOffset, TickCount);
            Marshal.WriteInt32(mainView, slotOffset + SenderIdPosition, SenderId);
            Marshal.WriteInt32(mainView, slotOffset + MessageIdPosition, MessageId);
            Marshal.WriteInt32(mainView, slotOffset + RealContentLengthPosition, RealContentLength);

            var contentPosition = slotOffset + HeaderLength;
            var start = new IntPtr(mainView.ToInt64() + contentPosition);
            // Writes the full content buffer, so the area past this slot's share of the message is
            // filled with the zero padding.
            Marshal.Copy(content, 0, start, maximumContentLength);

            logger.Log(TraceLevel.Verbose, "WriteToView: ticks={0}; sender={1}; message={2}; length={3}", TickCount, SenderId, MessageId, RealContentLength);
        }

        internal void CopyToArray(byte[] content, int rangeStart)
        {
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            // Copies at most one slot's worth. With max 100, a remaining length of 250 copies 100
            // bytes to rangeStart, and a remaining length of 50 copies 50.
            var copiedContentLength = RealContentLength;
            if (copiedContentLength > maximumContentLength)
            {
                copiedContentLength = maximumContentLength;
            }

            Array.Copy(this.content, 0, content, rangeStart, copiedContentLength);

            logger.Log(TraceLevel.Verbose, "CopyToArray: start={0}; length={1}", rangeStart, copiedContentLength);
        }

        #endregion

        #region Constructors

        internal ChannelSlot(int senderId, int messageId, int realContentLength, int maximumContentLength, byte[] content, int rangeStart)
        {
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            SenderId = senderId;
            MessageId = messageId;
            RealContentLength = realContentLength;

            this.maximumContentLength = maximumContentLength;
            this.content = new byte[this.maximumContentLength];
            // Takes min(real, max) bytes starting at rangeStart. For example, rangeStart 200, real
            // 50 and max 100 copy bytes 200 to 249, and the rest of the 100-byte buffer stays
            // zero.
            var slotContentLength = RealContentLength;
            if (slotContentLength > this.maximumContentLength)
            {
                slotContentLength = this.maximumContentLength;
            }

            Array.Copy(content, rangeStart, this.content, 0, slotContentLength);
        }

        #endregion
    }
}
