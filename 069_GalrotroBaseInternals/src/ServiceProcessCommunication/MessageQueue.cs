/*
 * Keeps a fixed-capacity ring buffer of serialized objects in a named file mapping, so processes
 * that open the same name share one queue in the same memory. The mapping starts with a 20-byte
 * header of five Int32 values: capacity, bytes per slot, current count, next write slot and next
 * read slot. Equal-sized slots follow the header. One side creates and initializes the mapping;
 * the other opens it and reads the dimensions back from the header. Writers call ReserveNextInput
 * then SaveNextInput, and readers call ReserveNextOutput then LoadNextOutput, while the Unreserve
 * methods step an index and the count back.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
    sealed class MessageQueue : IDisposable
    {
        #region Private fields.

        /// <summary>
        /// Byte offsets of the five header Int32 values inside the view; slot 0 begins right after
        /// them, at headerLength.
        /// </summary>
        const int maxCountPosition = 0;
        const int maxBytesPerEntryPosition = 4;
        const int currentCountPosition = 8;
        const int nextInputPosition = 12;
        const int nextOutputPosition = 16;
        const int headerLength = 20;

        readonly IWin32Kernel32Dll kernel32Api;
        IntPtr fileMapping;
        IntPtr fileMappingView;
        /// <summary>
        /// Taken from the caller or from the header when the queue is built, and never changed
        /// afterwards.
        /// </summary>
        readonly int maxCount;
        readonly int maxBytesPerEntry;
        /// <summary>
        /// Slot index read from the header by the last Reserve or Unreserve call; SaveNextInput and
        /// LoadNextOutput use this copy, not the header, so they touch the slot just claimed.
        /// </summary>
        int nextInput;
        int nextOutput;

        #endregion

        #region Constructors / Destructors.

        private MessageQueue(IWin32Kernel32Dll kernel32Api, IntPtr fileMapping, IntPtr fileMappingView, int maxCount, int maxBytesPerEntry, int nextInput, int nextOutput)
        {
            this.kernel32Api       = kernel32Api; 
            this.fileMapping       = fileMapping;
            this.fileMappingView   = fileMappingView;
            this.maxCount          = maxCount;
            this.maxBytesPerEntry  = maxBytesPerEntry;
            this.nextInput         = nextInput;
            this.nextOutput        = nextOutput;
        }

        #endregion

        #region Interface.

        public static MessageQueue CreateMessageQueue(IWin32Kernel32Dll kernel32Api, IntPtr attributes, int maxCount, int maxBytesPerEntry, string name)
        {
            // Header plus all slots: with maxCount 10 and maxBytesPerEntry 256 this gives 20 +
            // 2560 = 2580 bytes.
            uint fileMappingSize = (uint)(headerLength + maxCount * maxBytesPerEntry);

            // A file handle of 0xFFFFFFFF (INVALID_HANDLE_VALUE) makes Windows back the mapping
            // with the paging file instead of a disk file.
            IntPtr fileMapping = PlatformInvoke.CreateFileMapping(0xFFFFFFFF, attributes, (uint)Win32FileProtection.PAGE_READWRITE, 0, fileMappingSize, name);
            if (fileMapping == IntPtr.Zero)
            {
                throw new Exception(LastError("CreateFileMapping"));
            }

            IntPtr fileMappingView;
            // If mapping the view fails, the mapping handle is closed before throwing, so a failed
            // create holds no handle.
            kernel32Api.CliMapViewOfFile(fileMapping, Win32FileMap.FILE_MAP_WRITE, 0, fileMappingSize, out fileMappingView);
            if (fileMappingView == IntPtr.Zero)
            {
                kernel32Api.CliCloseHandle(fileMapping);
                throw new Exception("CreateMessageQueue");
            }

            // A new queue starts empty, with both indices at slot 0; writing these values to the
            // header lets processes that open the queue read them.
            int currentCount = 0;
            int nextInput = 0;
            int nextOutput = 0;

            SetMaxCount(fileMappingView, maxCount);
            SetMaxBytesPerEntry(fileMappingView, maxBytesPerEntry);
            SetCurrentCount(fileMappingView, currentCount);
            SetNextInput(fileMappingView, nextInput);
            SetNextOutput(fileMappingView, nextOutput);

            return new MessageQueue(kernel32Api, fileMapping, fileMappingView, maxCount, maxBytesPerEntry, nextInput, nextOutput);
        }

        public static MessageQueue OpenMessageQueue(IWin32Kernel32Dll kernel32Api, string name)
        {
            IntPtr fileMapping;
            kernel32Api.CliOpenFileMapping(Win32FileMap.FILE_MAP_WRITE, true, name, out fileMapping);
            if (fileMapping == IntPtr.Zero)
            {
                throw new Exception("OpenMessageQueue");
            }

            IntPtr fileMappingView;
            // A length of 0 maps the whole object, because the opener learns the size only from
            // the header.
            kernel32Api.CliMapViewOfFile(fileMapping, Win32FileMap.FILE_MAP_WRITE, 0, 0, out fileMappingView);
            if (fileMappingView == IntPtr.Zero)
            {
                kernel32Api.CliCloseHandle(fileMapping);
                throw new Exception("OpenMessageQueue");
            }

            int maxCount = GetMaxCount(fileMappingView);
            int maxBytesPerEntry = GetMaxBytesPerEntry(fileMappingView);
            int currentCount = GetCurrentCount(fileMappingView);
            int nextInput = GetNextInput(fileMappingView);
            int nextOutput = GetNextOutput(fileMappingView);

            return new MessageQueue(kernel32Api, fileMapping, fileMappingView, maxCount, maxBytesPerEntry, nextInput, nextOutput);
        }

        /// <summary>
        /// Throws when the count has reached capacity, otherwise advances the header's write index
        /// with wrap-around and increments the count. For example, with maxCount 4 and a write
        /// index of 3, the header becomes 0 but the field stays 3, so SaveNextInput fills slot 3.
        /// </summary>
        public void ReserveNextInput()
        {
            int currentCount = GetCurrentCount(fileMappingView);
            nextInput = GetNextInput(fileMappingView);

            if (currentCount == maxCount)
            {
                throw new Exception("Message queue is full.");
            }

            int newNextInput = nextInput + 1;
            if (newNextInput == maxCount)
            {
                newNextInput = 0;
            }

            SetCurrentCount(fileMappingView, currentCount + 1);
            SetNextInput(fileMappingView, newNextInput);
        }

        public void SaveNextInput(object input)
        {
            // The stream wraps a fixed one-slot array and cannot grow, so an object whose
            // serialized form is longer than maxBytesPerEntry makes Serialize throw instead of
            // writing into the next slot; unused bytes stay zero.
            byte[] bytes = new byte[maxBytesPerEntry];
            MemoryStream stream = new MemoryStream(bytes, 0, maxBytesPerEntry, true, true);
            BinaryFormatter formater = new BinaryFormatter();
            formater.Serialize(stream, input);
            stream.Close();

            // Slot start is the header length plus index times slot size; with 256-byte slots,
            // slot 2 begins at 20 + 512 = 532. The whole slot is copied, padding included.
            int i = headerLength + (nextInput * maxBytesPerEntry);
            for (int j = 0; j < maxBytesPerEntry; j++)
            {
                Marshal.WriteByte(fileMappingView, i + j, bytes[j]);
            }
        }

        /// <summary>
        /// Reverses ReserveNextInput: the write index steps back, so 0 wraps to maxCount - 1, and
        /// the count is decremented in the header.
        /// </summary>
        public void UnreserveNextInput()
        {
            int currentCount = GetCurrentCount(fileMappingView);
            nextInput = GetNextInput(fileMappingView);
            nextInput--;
            if (nextInput < 0)
            {
                nextInput += maxCount;
            }
            SetCurrentCount(fileMappingView, currentCount - 1);
            SetNextInput(fileMappingView, nextInput);
        }

        /// <summary>
        /// Throws when the count is zero, otherwise advances the header's read index with
        /// wrap-around and decrements the count, keeping the claimed index in the field for
        /// LoadNextOutput.
        /// </summary>
        public void ReserveNextOutput()
        {
            int currentCount = GetCurrentCount(fileMappingView);
            nextOutput = GetNextOutput(fileMappingView);

            if (currentCount == 0)
            {
                throw new Exception("Message queue is empty.");
            }

            int newNextOutput = nextOutput + 1;
            if (newNextOutput == maxCount)
            {
                newNextOutput = 0;
            }

            SetCurrentCount(fileMappingView, currentCount - 1);
            SetNextOutput(fileMappingView, newNextOutput);
        }

        public object LoadNextOutput()
        {
            // Copies one whole slot out of shared memory into a managed buffer, then deserializes
            // from its start.
            byte[] bytes = new byte[maxBytesPerEntry];
            int i = headerLength + (nextOutput * maxBytesPerEntry);
            for (int j = 0; j < maxBytesPerEntry; j++)
            {
                bytes[j] = Marshal.ReadByte(fileMappingView, i + j);
            }
            MemoryStream stream = new MemoryStream(bytes, 0, maxBytesPerEntry, true, true);
            BinaryFormatter formater = new BinaryFormatter();
            // Because of this binder, an entry written by SaveNextInput can be read back here only
            // if the saved object was a string.
            formater.Binder = new TextMessageBinder();
            object output = formater.Deserialize(stream);
            stream.Close();

            return output;
        }

        /// <summary>
        /// Reverses ReserveNextOutput: the read index steps back, so 0 wraps to maxCount - 1, and
        /// the count goes back up by one.
        /// </summary>
        public void UnreserveNextOutput()
        {
            int currentCount = GetCurrentCount(fileMappingView);
            nextOutput = GetNextOutput(fileMappingView);
            nextOutput--;
            if (nextOutput < 0)
            {
                nextOutput += maxCount;
            }
            SetCurrentCount(fileMappingView, currentCount + 1);
            SetNextOutput(fileMappingView, nextOutput);
        }

        /// <summary>
        /// A field is cleared only when its release call succeeds, so a second Dispose retries only
        /// the release that failed and skips the one that is already done.
        /// </summary>
        public void Dispose()
        {
            if (fileMapping != IntPtr.Zero)
            {
                if (kernel32Api.CliCloseHandle(fileMapping))
                {
                    fileMapping = IntPtr.Zero;
                }
            }

            if (fileMappingView != IntPtr.Zero)
            {
                if (kernel32Api.CliUnmapViewOfFile(fileMappingView))
                {
                    fileMappingView = IntPtr.Zero;
                }
            }
        }

        #endregion

        #region Private methods.

        private static string LastError(string function)
        {
            // Puts the Win32 error code from the last platform call into the exception text.
            return String.Format("{0}() has failed: last error = {1}.", function, Marshal.GetLastWin32Error().ToString());
        }

        /// <summary>
        /// Every header read and write goes through these helpers as an Int32 at a byte offset
        /// within the view.
        /// </summary>
        static void WriteInt32(IntPtr fileMappingView, int offset, int value)
        {
            Marshal.WriteInt32(fileMappingView, offset, value);
        }

        static int ReadInt32(IntPtr fileMappingView, int offset)
        {
            return Marshal.ReadInt32(fileMappingView, offset);
        }

        static void SetMaxCount(IntPtr fileMappingView, int maxCount)
        {
            WriteInt32(fileMappingView, maxCountPosition, maxCount);
        }

        static void SetMaxBytesPerEntry(IntPtr fileMappingView, int maxBytesPerEntry)
        {
            WriteInt32(fileMappingView, maxBytesPerEntryPosition, maxBytesPerEntry);
        }

        static void SetCurrentCount(IntPtr fileMappingView, int currentCount)
        {
            WriteInt32(fileMappingView, currentCountPosition, currentCount);
        }

        static void SetNextInput(IntPtr fileMappingView, int nextInput)
        {
            WriteInt32(fileMappingView, nextInputPosition, nextInput);
        }

        static void SetNextOutput(IntPtr fileMappingView, int nextOutput)
        {
            WriteInt32(fileMappingView, nextOutputPosition, nextOutput);
        }

        static int GetMaxCount(IntPtr fileMappingView)
        {
            return ReadInt32(fileMappingView, maxCountPosition);
        }

        static int GetMaxBytesPerEntry(IntPtr fileMappingView)
        {
            return ReadInt32(fileMappingView, maxBytesPerEntryPosition);
        }

        static int GetCurrentCount(IntPtr fileMappingView)
        {
            return ReadInt32(fileMappingView, currentCountPosition);
        }

        static int GetNextInput(IntPtr fileMappingView)
        {
            return ReadInt32(fileMappingView, nextInputPosition);
        }

        static int GetNextOutput(IntPtr fileMappingView)
        {
            return ReadInt32(fileMappingView, nextOutputPosition);
        }

        #endregion

        // The queue's writers put in text messages only: an entry naming any other type is refused.
        sealed class TextMessageBinder : SerializationBinder
        {
            /// <summary>
            /// Only the full type name is compared; the assembly name passed in is not checked.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(string).FullName)
                {
                    return typeof(string);
                }
                throw new SerializationException("Invalid message queue entry.");
            }
        }
    }
}
