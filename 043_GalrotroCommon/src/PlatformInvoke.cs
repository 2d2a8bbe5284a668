using System;
using System.Runtime.InteropServices;

namespace Galrotro.Common
{
	/// <summary>
	/// Win32 functions (kernel32, advapi32) for named semaphores and file mappings that
	/// can be shared between the service and the user processes.
	/// </summary>
	public static class PlatformInvoke
	{
		#region Structures
		/// <summary>
		/// SECURITY_DESCRIPTOR in absolute format.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct SecurityDescriptor
		{
			public byte revision;
			public byte size;
			public short control;
			public IntPtr owner;
			public IntPtr group;
			public IntPtr sacl;
			public IntPtr dacl;
		}

		/// <summary>
		/// SECURITY_ATTRIBUTES.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct SecurityAttributes
		{
			public int nLength;
			public IntPtr lpSecurityDescriptor;
			public bool bInheritHandle;
		}
		#endregion

		#region advapi32
		/// <summary>
		/// InitializeSecurityDescriptor: a descriptor with no owner, group, SACL or DACL.
		/// </summary>
		[DllImport("advapi32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool InitializeSecurityDescriptor(out SecurityDescriptor securityDescriptor, uint revision);

		/// <summary>
		/// SetSecurityDescriptorDacl; a present but null DACL grants everyone access.
		/// </summary>
		[DllImport("advapi32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool SetSecurityDescriptorDacl(
			ref SecurityDescriptor securityDescriptor,
			[MarshalAs(UnmanagedType.Bool)] bool daclPresent,
			IntPtr dacl,
			[MarshalAs(UnmanagedType.Bool)] bool daclDefaulted);
		#endregion

		#region kernel32
		/// <summary>
		/// CreateSemaphoreW: creates or opens a named semaphore; IntPtr.Zero on failure.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "CreateSemaphoreW", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern IntPtr CreateSemaphore(IntPtr semaphoreAttributes, int initialCount, int maximumCount, string name);

		/// <summary>
		/// CreateFileMappingW: creates or opens a named file mapping; IntPtr.Zero on failure.
		/// A file of 0xFFFFFFFF (INVALID_HANDLE_VALUE) backs the mapping by the paging file.
		/// </summary>
		public static IntPtr CreateFileMapping(uint file, IntPtr fileMappingAttributes, uint protect, uint maximumSizeHigh, uint maximumSizeLow, string name)
		{
			// The handle is pointer sized: INVALID_HANDLE_VALUE is -1 also in 64-bit processes.
			IntPtr fileHandle = (file == UInt32.MaxValue) ? new IntPtr(-1) : new IntPtr(file);
			return CreateFileMappingW(fileHandle, fileMappingAttributes, protect, maximumSizeHigh, maximumSizeLow, name);
		}

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern IntPtr CreateFileMappingW(IntPtr file, IntPtr fileMappingAttributes, uint protect, uint maximumSizeHigh, uint maximumSizeLow, string name);
		#endregion
	}
}
