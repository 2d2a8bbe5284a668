/*
 * Implements a fixed-size circular queue in a named shared-memory file mapping, so that separate
 * processes can pass entries through it. The mapping starts with a 20-byte header of five 32-bit
 * values (maximum count, bytes per entry, current count, next input slot, next output slot),
 * followed by maxCount slots of maxBytesPerEntry bytes each. One side calls CreateMessageQueue and
 * the other calls OpenMessageQueue with the same name. Writers call ReserveNextInput then
 * SaveNextInput, readers call ReserveNextOutput then LoadNextOutput, and the Unreserve methods
 * step a pointer back and restore the count. The count and both pointers live in the shared header
 * and are re-read at each reserve, while maximum count and entry size stay fixed once opened.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Text;
using Galrotro.Base.Contracts;
using Galrotro.Common;

namespace Galrotro.NtServiceMessaging {
	/// <summary>
	/// Class that represents a circular queue.
	/// </summary>
	internal sealed class MessageQueue : IDisposable {
		// Header values positions.
		const int maxCountPosition     = 0;
		/// <summary>
		/// Byte offsets from the start of the view; each value is a 32-bit integer in the machine's
		/// byte order, and slot data begins right after them at headerLength.
		/// </summary>
		const int maxBytesPerEntryPosition   = 4;
		const int currentCountPosition = 8;
		const int nextInputPosition    = 12;
		const int nextOutputPosition   = 16;
		// Number of bytes taken by the header.
		const int headerLength         = 20;

		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="kernel32Api">
		/// Kernel32 API used to handle the file mapping.
		/// </param>
		/// <param name="fileMapping">
		/// File mapping unmanaged object handle that is support to
		/// this queue.
		/// </param>
		/// <param name="fileMappingView">
		/// View of the file mapping that should be created in memory.
		/// </param>
		/// <param name="maxCount">
		/// Maximum number of items to have in queue at the same time.
		/// </param>
		/// <param name="maxBytesPerEntry">
		/// Number of bytes in queue taken by an entry in the queue.
		/// </param>
		/// <param name="nextInput">
		/// Next input position on the queue.
		/// </param>
		/// <param name="nextOutput">
		/// Next output position on the queue.
		/// </param>
		private MessageQueue(IWin32Kernel32Dll kernel32Api, IntPtr fileMapping, IntPtr fileMappingView,
			int maxCount, int maxBytesPerEntry, int nextInput, int nextOutput) {
			// Only Create and Open call this constructor; the pointers passed in are a snapshot
			// that the reserve and unreserve methods later overwrite from the shared header.
			this.kernel32Api = kernel32Api;
			this.fileMapping     = fileMapping;
			this.fileMappingView = fileMappingView;
			this.maxCount        = maxCount;
			this.maxBytesPerEntry      = maxBytesPerEntry;
			this.nextInput       = nextInput;
			this.nextOutput      = nextOutput;
		}

		/// <summary>
		/// Creates a new named queue backed by a file mapping.
		/// </summary>
		/// <param name="kernel32Api">
		/// Kernel32 API used to handle the file mapping.
		/// </param>
		/// <param name="attributes">
		/// Security settings required to create the queue.
		/// </param>
		/// <param name="maxCount">
		/// Maximum number of entries in the queue.
		/// </param>
		/// <param name="maxBytesPerEntry">
		/// Maximum number of bytes that will be allocated to an message in the queue.
		/// </param>
		/// <param name="name">
		/// Name of the queue to create.
		/// </param>
		/// <returns>
		/// An object that identifies the queue created.
		/// </returns>
		public static MessageQueue CreateMessageQueue(IWin32Kernel32Dll kernel32Api,
			IntPtr attributes, int maxCount, int maxBytesPerEntry, string name) {
			// Create the view needed for the virtual memory.
			uint pages = (uint)(headerLength + (maxCount * maxBytesPerEntry));
			// pages holds a byte count, the header plus every slot. Example: 10 entries of 256
			// bytes need 20 + 2560 = 2580 bytes.
			IntPtr fileMapping = PlatformInvoke.CreateFileMapping(
				UInt32.MaxValue,
				attributes,
				(uint)PageProtection.ReadWrite,
				0,
				pages,
				name);
			if (fileMapping == IntPtr.Zero) {
				// The message carries the Win32 last-error code of the failed call.
				throw new ChannelException(LastError("CreateFileMapping"));
			}
			IntPtr fileMappingView;
			kernel32Api.CliMapViewOfFile(fileMapping, Win32FileMap.Write, 0L, pages, out fileMappingView);

			if (fileMappingView == IntPtr.Zero) {
				// The mapping handle is closed before throwing, so a failed view does not leave it
				// open.
				kernel32Api.CliCloseHandle(fileMapping);
				throw new ChannelException("CreateMessageQueue");
			}

			// Setup the queue information.
			int currentCount    = 0;
			int nextInput = 0;
			int nextOutput = 0;
			
			// The header is written before the queue object is returned, so a process opening the
			// same name finds an empty queue with these sizes.
			SetMaxCount     (fileMappingView, maxCount);
			SetMaxBytesPerEntry      (fileMappingView, maxBytesPerEntry);
			SetCurrentCount (fileMappingView, currentCount);
			SetNextInput    (fileMappingView, nextInput);
			SetNextOutput   (fileMappingView, nextOutput);

			// Return the queue created.
			return new MessageQueue(kernel32Api, fileMapping, fileMappingView,
				maxCount, maxBytesPerEntry, nextInput, nextOutput);
		}

		/// <summary>
		/// Opens an already created queue specified by its name.
		/// </summary>
		/// <param name="kernel32Api">
		/// Kernel32 API used to handle the file mapping.
		/// </param>
		/// <param name="name">
		/// Name of the queue to open.
		/// </param>
		/// <returns>
		/// Newly created message queue with all settings used when it was created
		/// by the process that originally updated this module.
		/// </returns>
		public static MessageQueue OpenMessageQueue(IWin32Kernel32Dll kernel32Api, string name) {
			// Open the file that maps a view containing queue information.
			IntPtr fileMapping;
			// The name must match the one given to CreateMessageQueue; the opening side learns the
			// sizes from the header, not from arguments.
			kernel32Api.CliOpenFileMapping(Win32FileMap.Write, true, name, out fileMapping);
			if (fileMapping == IntPtr.Zero) {
				throw new ChannelException("OpenMessageQueue");
			}

			// Get the mapping view.
			IntPtr fileMappingView;
			// The view is requested with a size of 0; the layout that follows is taken entirely
			// from the header the creator wrote.
			kernel32Api.CliMapViewOfFile(fileMapping, Win32FileMap.Write, 0L, 0L, out fileMappingView);
			if (fileMappingView == IntPtr.Zero) {
				kernel32Api.CliCloseHandle(fileMapping);
				throw new ChannelException("OpenMessageQueue");
			}

			// Retrieve queue settings.
			int maxCount = GetMaxCount(fileMappingView);
			int maxBytesPerEntry = GetMaxBytesPerEntry(fileMappingView);
			int nextInput = GetNextInput(fileMappingView);
			int nextOutput = GetNextOutput(fileMappingView);

			// Return the queue created.
			return new MessageQueue(kernel32Api, fileMapping, fileMappingView,
				maxCount, maxBytesPerEntry, nextInput, nextOutput);
		}

		/// <summary>
		/// Reserves the next input slot in the queue, updating the input pointer
		/// to point to the following available slot.
		/// </summary>
		public void ReserveNextInput() {
			// Retrieve information about the current queue.
			int currentCount = GetCurrentCount(this.fileMappingView);
			// The pointer is refreshed from shared memory because the other process may have moved
			// it. After this method, this.nextInput names the slot just reserved, which
			// SaveNextInput then writes.
			nextInput = GetNextInput(this.fileMappingView);

			// Check if the queue is full.
			if (currentCount == maxCount) {
				// The queue is full when the shared count equals maxCount; nothing is changed in
				// that case.
				throw new ChannelException("Message queue is full.");
			}

			// Reserve the space on the queue.
			int newNextInput = nextInput + 1;
			// Past the last slot the pointer wraps to 0: with maxCount 4 and nextInput 3, the
			// shared pointer becomes 0.
			if (newNextInput == maxCount) {
				newNextInput = 0;
			}
			// Count and pointer are updated in two separate writes and this class takes no lock,
			// so concurrent reservers must be kept from interleaving by the caller.
			SetCurrentCount(fileMappingView, currentCount + 1);
			SetNextInput(fileMappingView, newNextInput);
		}

		/// <summary>
		/// Updates, in the slot pointed by the queue, the input object's
		/// value provided.
		/// </summary>
		/// <param name="input">
		/// Value to store in the queue at the input position.
		/// </param>
		public void SaveNextInput(object input) {
			// Serialize the object so that the input can be sent to
			// the output objects.
			byte[] bytes = new byte[maxBytesPerEntry];
			// The stream wraps a fixed buffer of exactly one slot and cannot grow, so serializing
			// an object larger than maxBytesPerEntry throws instead of spilling into the next
			// slot.
			MemoryStream memoryStream = new MemoryStream(
				bytes, 0, maxBytesPerEntry, true, true);
			BinaryFormatter binFormatter = new BinaryFormatter();
			binFormatter.Serialize(memoryStream, input);
			memoryStream.Close();

			// Compute the slot where the data must be kept.
			int targetDataIndex = ((headerLength) + (this.nextInput * maxBytesPerEntry));
			// Writes into the slot recorded by the last ReserveNextInput on this instance, so that
			// call must come first; the whole slot is copied, unused bytes as zeros. Example: with
			// 256-byte entries, slot 3 starts at offset 20 + 768 = 788.
			for (int i = 0; i < maxBytesPerEntry; i++) {
				Marshal.WriteByte(this.fileMappingView, targetDataIndex + i, bytes[i]);
			}
		}

		/// <summary>
		/// Undoes a reserve of the next input element on the queue.
		/// </summary>
		public void UnreserveNextInput() {
			// Retrieve information about the current queue.
			int currentCount = GetCurrentCount(this.fileMappingView);
			// The shared pointer points one past the reserved slot after a reserve, and is stepped
			// back here.
			nextInput = GetNextInput(this.fileMappingView);

			// Release the space on the queue.
			nextInput--;
			// Wraps backwards: pointer 0 with maxCount 4 becomes 3.
			if (nextInput < 0) {
				nextInput += this.maxCount;
			}
			// The count is decremented unconditionally, so this call must only follow a matching
			// ReserveNextInput.
			SetCurrentCount(this.fileMappingView, currentCount - 1);
			SetNextInput(this.fileMappingView, nextInput);
		}

		/// <summary>
		/// Updates the next output object to retrieve from the queue, and updates the queue.
		/// </summary>
		public void ReserveNextOutput() {
			// Retrieve information about the current queue.
			int currentCount = GetCurrentCount(this.fileMappingView);
			// Refreshed from shared memory; afterwards this.nextOutput is the slot just reserved,
			// which LoadNextOutput reads.
			nextOutput = GetNextOutput(this.fileMappingView);

			// Check if the queue is empty.
			if (currentCount == 0) {
				// The queue is empty when the shared count is zero; nothing is changed then.
				throw new ChannelException("Message queue is empty.");
			}

			// Reserve the space on the queue.
			int newNextOutput = nextOutput + 1;
			// Wraps to 0 after the last slot, as on the input side.
			if (newNextOutput == maxCount) {
				newNextOutput = 0;
			}
			SetCurrentCount(fileMappingView, currentCount - 1);
			SetNextOutput(fileMappingView, newNextOutput);
		}

		/// <summary>
		/// Retrieves an object from the output queue, using the output queue queue pointer.
		/// </summary>
		public Object LoadNextOutput() {
			// Compute the slot where the data is kept.
			byte[] bytes = new byte[maxBytesPerEntry];
			// Uses the output slot from the latest ReserveNextOutput on this instance, so that
			// call must come first; the slot's bytes stay in shared memory until a later save
			// overwrites them.
			int targetDataIndex = ((headerLength) + (nextOutput * maxBytesPerEntry));

			int i;
			for (i = 0; i < maxBytesPerEntry; i++) {
				bytes[i] = Marshal.ReadByte(this.fileMappingView, targetDataIndex + i);
			}

			// Store the bytes in a stream and read back the text record.
			MemoryStream memoryStream = new MemoryStream(
				bytes, 0, maxBytesPerEntry, true, true);
			// Only a string record passes ReadTextRecord, so the caller gets either a string or a
			// SerializationException.
			Object output = ReadTextRecord(memoryStream);
			memoryStream.Close();
			return output;
		}

		/// <summary>
		/// Reads a text record written to the queue by SaveNextInput.
		/// </summary>
		private static string ReadTextRecord(Stream stream) {
			// BinaryReader.ReadString reads a 7-bit-encoded length prefix followed by that many
			// bytes, decoded here as UTF-8.
			BinaryReader reader = new BinaryReader(stream, Encoding.UTF8);
			// Each check throws SerializationException when the bytes do not follow the expected
			// framing, so a corrupt or foreign slot is not returned as text.
			try {
				// Serialization header: record type, root id, header id, major and minor version.
				if (reader.ReadByte() != 0) {
					throw new SerializationException("Invalid message queue entry.");
				}
				// Root and header ids are read only to advance the reader; their values are not
				// checked.
				reader.ReadInt32();
				reader.ReadInt32();
				if ((reader.ReadInt32() != 1) || (reader.ReadInt32() != 0)) {
					throw new SerializationException("Invalid message queue entry.");
				}

				// String object record followed by the end of the message.
				if (reader.ReadByte() != 6) {
					throw new SerializationException("Invalid message queue entry.");
				}
				// The object id of the string record is likewise skipped.
				reader.ReadInt32();
				string value = reader.ReadString();
				if (reader.ReadByte() != 11) {
					throw new SerializationException("Invalid message queue entry.");
				}
				return value;
			}
			catch (EndOfStreamException) {
				// A slot too short for the expected record surfaces as the same
				// SerializationException.
				throw new SerializationException("Invalid message queue entry.");
			}
		}

		/// <summary>
		/// Undoes a reserve of the next output element on the queue.
		/// </summary>
		public void UnreserveNextOutput() {
			// Retrieve information about the current queue.
			int currentCount = GetCurrentCount(this.fileMappingView);
			// Steps the shared output pointer back to the slot last reserved and adds one to the
			// count, so that entry is read again next time; this must only follow a matching
			// ReserveNextOutput.
			nextOutput = GetNextOutput(this.fileMappingView);

			// Unreserve the space on the queue.
			nextOutput--;
			if (nextOutput < 0) {
				nextOutput += this.maxCount;
			}
			SetCurrentCount(this.fileMappingView, currentCount + 1);
			SetNextOutput(this.fileMappingView, nextOutput);
		}

		/// <summary>
		/// Disposes of the resources of this class.
		/// </summary>
		public void Dispose() {
			// Each handle is cleared only when its close or unmap call reports success, so calling
			// Dispose again retries only what failed.
			if ((this.fileMapping != IntPtr.Zero) &&
				(this.kernel32Api.CliCloseHandle(this.fileMapping))) {
				this.fileMapping = IntPtr.Zero;
			}
			if ((this.fileMappingView != IntPtr.Zero) &&
				this.kernel32Api.CliUnmapViewOfFile(this.fileMappingView)) {
				this.fileMappingView = IntPtr.Zero;
			}
		}

		#region Private tools.
		/// <summary>
		/// Outputs information about the last error.
		/// </summary>
		private static string LastError(string function) {
			// GetLastWin32Error returns the error saved by the most recent platform call, so this
			// must run right after the failing call.
			return String.Format("{0}() has failed: last error = {1}.",
				function, System.Runtime.InteropServices.Marshal.GetLastWin32Error().ToString());
		}

		/// <summary>
		/// Writes a 32-bit integer at the specified offset in the memory block
		/// for a file mapping view.
		/// </summary>
		private static void WriteInt32(IntPtr fileMappingView, int offset, int value) {
			System.Runtime.InteropServices.Marshal.WriteInt32(fileMappingView, offset, value);
		}
		/// <summary>
		/// Reads a 32-bit integer at the specified offset in the memory block
		/// for a file mapping view.
		/// </summary>
		private static int ReadInt32(IntPtr fileMappingView, int offset) {
			return System.Runtime.InteropServices.Marshal.ReadInt32(fileMappingView, offset);
		}

		/// <summary>
		/// Sets the value for how many items can be present at most in the queue.
		/// </summary>
		/// <param name="fileMappingView">
		/// File mapping view to store the value in.
		/// </param>
		/// <param name="maxCount">
		/// Maximum number of items that can be present on the queue.
		/// </param>
		private static void SetMaxCount(IntPtr fileMappingView, int maxCount) {
			WriteInt32(fileMappingView, maxCountPosition, maxCount);
		}

		/// <summary>
		/// Sets the number of bytes that are taken by an item in the queue.
		/// </summary>
		/// <param name="fileMappingView">
		/// File mapping view to store the value in.
		/// </param>
		/// <param name="maxBytesPerEntry">
		/// Number of bytes that represent an item within the queue.
		/// </param>
		private static void SetMaxBytesPerEntry(IntPtr fileMappingView, int maxBytesPerEntry) {
			WriteInt32(fileMappingView, maxBytesPerEntryPosition, maxBytesPerEntry);
		}

		/// <summary>
		/// Sets the number of items that are currently present in
		/// the queue at the time of the call.
		/// </summary>
		/// <param name="fileMappingView">
		/// File mapping view to store the value in.
		/// </param>
		/// <param name="currentCount">
		/// The number of items that are currently in the queue.
		/// </param>
		private static void SetCurrentCount(IntPtr fileMappingView, int currentCount) {
			WriteInt32(fileMappingView, currentCountPosition, currentCount);
		}

		/// <summary>
		/// Sets the queue position where the next item will be placed.
		/// </summary>
		/// <param name="fileMappingView">
		/// File mapping view to store the value in.
		/// </param>
		/// <param name="nextInput">
		/// The queue position where the next item will be placed.
		/// </param>
		private static void SetNextInput(IntPtr fileMappingView, int nextInput) {
			WriteInt32(fileMappingView, nextInputPosition, nextInput);
		}

		/// <summary>
		/// Sets the queue position from where the next item will be obtained.
		/// </summary>
		/// <param name="fileMappingView">
		/// File mapping view to store the value in.
		/// </param>
		/// <param name="nextOutput">
		/// The queue position from where the next item will be obtained.
		/// </param>
		private static void SetNextOutput(IntPtr fileMappingView, int nextOutput) {
			WriteInt32(fileMappingView, nextOutputPosition, nextOutput);
		}

		/// <summary>
		/// Obtain the maximum number of elements that can be stored on the queue.
		/// </summary>
		private static int GetMaxCount(IntPtr fileMappingView) {
			return ReadInt32(fileMappingView, maxCountPosition);
		}

		/// <summary>
		/// Obtain the number of bytes that an item will take in the queue.
		/// </summary>
		private static int GetMaxBytesPerEntry(IntPtr fileMappingView) {
			return ReadInt32(fileMappingView, maxBytesPerEntryPosition);
		}

		/// <summary>
		/// Obtain the number of elements currently in the queue.
		/// </summary>
		private static int GetCurrentCount(IntPtr fileMappingView) {
			return ReadInt32(fileMappingView, currentCountPosition);
		}

		/// <summary>
		/// Retrieves the queue position for placing the next item in the queue.
		/// </summary>
		private static int GetNextInput(IntPtr fileMappingView) {
			return ReadInt32(fileMappingView, nextInputPosition);
		}

		/// <summary>
		/// Retrieves the queue position from where the next item will be obtained.
		/// </summary>
		private static int GetNextOutput(IntPtr fileMappingView) {
			return ReadInt32(fileMappingView, nextOutputPosition);
		}
		#endregion

		// Kernel32 API used to handle the file mapping.
		private readonly IWin32Kernel32Dll kernel32Api;
		// File mapping unmanaged object handle that is support to
		// this queue.
		private IntPtr fileMapping;
		// View of the file mapping that should be created in memory.
		private IntPtr fileMappingView;

		// Maximum number of items that can be in this queue at the same time.
		private readonly int maxCount;
		// Number of bytes taken by an entry on this queue.
		private readonly int maxBytesPerEntry;
		// Input pointer of the queue.
		private int nextInput;
		// Output pointer of the queue.
		private int nextOutput;
	}
}
