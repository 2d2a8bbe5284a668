namespace Galrotro.Common
{
	/// <summary>
	/// Win32 page protection values (PAGE_*) for PlatformInvoke.CreateFileMapping.
	/// </summary>
	public enum PageProtection : uint
	{
		/// <summary>
		/// PAGE_READWRITE: views can be read and written.
		/// </summary>
		ReadWrite = 0x04
	}
}
