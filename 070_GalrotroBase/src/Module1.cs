// Module1.cs
internal partial class Module1
{
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* @new(uint p0);

    /// <summary>
    /// p1 is the destination capacity in characters, counting the terminator, not in bytes. The
    /// call returns 0 on success and a nonzero errno code when the source does not fit or a pointer
    /// is null.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int wcscpy_s(char* p0, uint p1, char* p2);

    /// <summary>
    /// Releases the resources of a critical section that was initialized earlier. No thread may own
    /// or enter the section after this call.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

    /// <summary>
    /// Reads the CLSID at p0 and writes a new IMoniker pointer into p1. The result is an HRESULT,
    /// negative on failure, so it can be passed straight to CheckHResult.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CreateClassMoniker(_GUID* p0, IMoniker** p1);

    /// <summary>
    /// p0 is reserved and is passed as null; p1 selects the threading model. Each successful call,
    /// including S_FALSE when COM was already initialized on this thread, must be balanced by one
    /// CoUninitialize on the same thread.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CoInitializeEx(void* p0, uint p1);

    /// <summary>
    /// Appends p2 to the null-terminated text already in p0. p1 is the total buffer capacity in
    /// characters, so the existing text, the appended text and the terminator must all fit.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int wcscat_s(char* p0, uint p1, char* p2);

    /// <summary>
    /// p0 is a handle returned by _wfindfirst64i32. The call returns 0 when it writes another match
    /// into p1 and -1 when no entries remain or an error occurred; _errno tells which.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int _wfindnext64i32(int p0, _wfinddata64i32_t* p1);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void delete(void* p0);

    /// <summary>
    /// Closes a search handle from _wfindfirst64i32. Call it once for each handle that was not -1.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern int _findclose(int p0);

    /// <summary>
    /// The caller must set the size field of the struct before the call. A zero return means
    /// failure.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetVersionExW(_OSVERSIONINFOW* p0);

    /// <summary>
    /// Returns a pointer to the calling thread's errno. Read it right after the failing CRT call,
    /// because later CRT calls on the same thread can overwrite it.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int* _errno();

    /// <summary>
    /// p0 is a wildcard pattern. The first match goes into p1, and the returned handle feeds
    /// _wfindnext64i32 and _findclose. A return of -1 means nothing matched or the path was
    /// invalid.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int _wfindfirst64i32(char* p0, _wfinddata64i32_t* p1);

    /// <summary>
    /// Atomically decrements the int at p0 and returns the new value. Because of this, exactly one
    /// caller sees the count reach 0.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int InterlockedDecrement(int* p0);

    /// <summary>
    /// Atomically increments the int at p0 and returns the new value, not the old one;
    /// QueryCancelAutoplayAddRef returns this value as is.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int InterlockedIncrement(int* p0);

    /// <summary>
    /// Ends COM use on the calling thread. Make one call for each successful CoInitialize or
    /// CoInitializeEx on that thread.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void CoUninitialize();

    /// <summary>
    /// Compares two strings without regard to case. It returns 0 when they are equal and a negative
    /// or positive value that gives their order otherwise.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int _wcsicmp(char* p0, char* p1);

    /// <summary>
    /// p0 is reserved and must be 0. The table pointer written to p1 carries a reference that the
    /// caller must release.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetRunningObjectTable(uint p0, IRunningObjectTable** p1);

    /// <summary>
    /// p0 must be 1. The task allocator pointer is written to p1; ConstructNetCfgComponent uses
    /// this call to fill the first slot of a component.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CoGetMalloc(uint p0, IMalloc** p1);

    /// <summary>
    /// Frees memory that COM allocated for the caller, such as strings returned by COM methods. A
    /// null pointer is accepted and ignored.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CoTaskMemFree(void* p0);

    /// <summary>
    /// Parses GUID text in braces into p1. It returns a negative HRESULT when the text is
    /// malformed.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CLSIDFromString(char* p0, _GUID* p1);

    /// <summary>
    /// Returns a pointer into p0 at the first occurrence of p1, or null if there is none. An empty
    /// p1 returns p0 itself.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe char* wcsstr(char* p0, char* p1);

    /// <summary>
    /// p0 is the CLSID and p1 the outer unknown, null when not aggregating. p2 holds the context
    /// flags, p3 the interface ID, and p4 receives the interface pointer. COM must already be
    /// initialized on the calling thread.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CoCreateInstance(_GUID* p0, IUnknown* p1, uint p2, _GUID* p3, void** p4);

    /// <summary>
    /// Same as CoInitializeEx with the apartment-threaded model, with the same pairing rule for
    /// CoUninitialize.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CoInitialize(void* p0);

    /// <summary>
    /// Make one call for each handle from CreateFileW, CreateEventW, CreateFileMappingW or
    /// OpenFileMappingW. A nonzero result means success.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CloseHandle(void* p0);

    /// <summary>
    /// p0 must be a handle to a serial port opened with CreateFileW. The usual order is to read the
    /// current timeouts here, change only the needed fields, and then pass the struct to
    /// SetCommTimeouts.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetCommTimeouts(void* p0, _COMMTIMEOUTS* p1);

    /// <summary>
    /// The value is meaningful only right after a failing call, before any other call that may
    /// overwrite it.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern uint GetLastError();

    /// <summary>
    /// On failure this returns INVALID_HANDLE_VALUE, the pointer value -1, not null, so results
    /// must be compared against -1. p1 is the access mask, p2 the share mode, p4 the creation
    /// disposition and p5 the flags and attributes.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* CreateFileW(char* p0, uint p1, uint p2, _SECURITY_ATTRIBUTES* p3, uint p4, uint p5, void* p6);

    /// <summary>
    /// p3 receives the number of bytes actually read. On a comm port this can be fewer than p2 when
    /// a read timeout expires, which is still a success. p4 is null for synchronous reads.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ReadFile(void* p0, void* p1, uint p2, uint* p3, _OVERLAPPED* p4);

    /// <summary>
    /// Applies the timeouts in p1 to the port. They govern when ReadFile and WriteFile return with
    /// partial counts.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SetCommTimeouts(void* p0, _COMMTIMEOUTS* p1);

    /// <summary>
    /// The _DCB should come from GetCommState with only the wanted fields changed. That way every
    /// field not touched keeps the port's current setting.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SetCommState(void* p0, _DCB* p1);

    /// <summary>
    /// p3 receives the number of bytes actually written, which can be fewer than p2 when a write
    /// timeout expires.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int WriteFile(void* p0, void* p1, uint p2, uint* p3, _OVERLAPPED* p4);

    /// <summary>
    /// Fills p1 with the port's current settings. Its length field is set before the call.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetCommState(void* p0, _DCB* p1);

    /// <summary>
    /// p1 receives the error flags and p2 the queue counts. The call also clears the port's error
    /// state; I/O on the port stays blocked after a line error until this is called.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ClearCommError(void* p0, uint* p1, _COMSTAT* p2);

    /// <summary>
    /// With p1 zero the call returns the window's current system menu for changes. With p1 nonzero
    /// it resets the menu to the default.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe HMENU__* GetSystemMenu(HWND__* p0, int p1);

    /// <summary>
    /// Restores a minimized window; it is usually paired with an IsIconic check.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int OpenIcon(HWND__* p0);

    /// <summary>
    /// The same string yields the same message ID across all processes. The ID lies in 0xC000 to
    /// 0xFFFF, and 0 means failure.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint RegisterWindowMessageW(char* p0);

    /// <summary>
    /// Returns nonzero when the window is minimized.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int IsIconic(HWND__* p0);

    /// <summary>
    /// The system may refuse the request and only flash the taskbar button. A zero result means the
    /// window was not brought forward.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SetForegroundWindow(HWND__* p0);

    /// <summary>
    /// p0 selects the sound type.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern int MessageBeep(uint p0);

    /// <summary>
    /// p1 identifies the item; p2 combines the by-command or by-position flag with the enable or
    /// gray state. The result is the previous state, or -1 when the item does not exist.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int EnableMenuItem(HMENU__* p0, uint p1, uint p2);

    /// <summary>
    /// p0 holds the broadcast flags and p1 the in/out recipient mask. p2 is the message, for
    /// example an ID from RegisterWindowMessageW.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int BroadcastSystemMessageW(uint p0, uint* p1, uint p2, uint p3, int p4);

    /// <summary>
    /// Blocks until the target window's procedure handles the message and returns its result.
    /// PostMessageW queues the message instead.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SendMessageW(HWND__* p0, uint p1, uint p2, int p3);

    /// <summary>
    /// Returns the number of characters needed, counting the terminator. When that exceeds p2,
    /// nothing usable is written and the call must be retried with a larger buffer; 0 means
    /// failure.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint ExpandEnvironmentStringsW(char* p0, char* p1, uint p2);

    /// <summary>
    /// Closes a key opened by RegOpenKeyExW.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int RegCloseKey(HKEY__* p0);

    /// <summary>
    /// Returns the error code directly, 0 on success, instead of through GetLastError. The key
    /// written to p4 must be closed with RegCloseKey.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int RegOpenKeyExW(HKEY__* p0, char* p1, uint p2, uint p3, HKEY__** p4);

    /// <summary>
    /// Each successful load must be balanced by one FreeLibrary, because the module stays mapped
    /// until its load count returns to zero.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe HINSTANCE__* LoadLibraryW(char* p0);

    /// <summary>
    /// p5 is an in/out byte count. When p4 is null, the call only reports the size needed, which
    /// supports a two-call pattern. Stored strings are not guaranteed to end in a terminator.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int RegQueryValueExW(HKEY__* p0, char* p1, uint* p2, uint* p3, byte* p4, uint* p5);

    /// <summary>
    /// Drops one load reference taken by LoadLibraryW.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int FreeLibrary(HINSTANCE__* p0);

    /// <summary>
    /// p0 receives the connection flags and p1 the connection name, in a buffer of p2 characters.
    /// p3 is reserved and 0. A nonzero result means a connection exists.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int InternetGetConnectedStateExW(uint* p0, char* p1, uint p2, uint p3);

    /// <summary>
    /// p1 is the in/out buffer size in bytes. When the buffer is too small, the call returns
    /// ERROR_INSUFFICIENT_BUFFER and stores the size needed, so callers allocate and call again. A
    /// nonzero p2 sorts rows by interface index.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint GetIfTable(_MIB_IFTABLE* p0, uint* p1, int p2);

    /// <summary>
    /// Changes an existing route that matches the row in p0. It returns 0 on success.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint SetIpForwardEntry(_MIB_IPFORWARDROW* p0);

    /// <summary>
    /// Sized the same way as GetIfTable. p2 nonzero sorts the routes.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint GetIpForwardTable(_MIB_IPFORWARDTABLE* p0, uint* p1, int p2);

    /// <summary>
    /// The caller sets the interface index field in the row before the call; the other fields are
    /// filled in.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint GetIfEntry(_MIB_IFROW* p0);

    /// <summary>
    /// Returns null when the block cannot be allocated.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* malloc(uint p0);

    /// <summary>
    /// Adds the route described by p0. It returns 0 on success.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint CreateIpForwardEntry(_MIB_IPFORWARDROW* p0);

    /// <summary>
    /// p0 is an adapter name in the form GetInterfaceInfo reports, and the interface index is
    /// written to p1.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint GetAdapterIndex(char* p0, uint* p1);

    /// <summary>
    /// Frees a block from malloc; null is ignored.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void free(void* p0);

    /// <summary>
    /// When p1 is too small, the call returns ERROR_BUFFER_OVERFLOW and stores the size needed. On
    /// success the buffer holds a linked list of adapter records.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint GetAdaptersInfo(_IP_ADAPTER_INFO* p0, uint* p1);

    /// <summary>
    /// Removes the route matching p0.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint DeleteIpForwardEntry(_MIB_IPFORWARDROW* p0);

    /// <summary>
    /// Sized the same way as GetAdaptersInfo, through the in/out byte count in p1.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint GetInterfaceInfo(_IP_INTERFACE_INFO* p0, uint* p1);

    /// <summary>
    /// The handle is not owned by the caller and is never closed.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* GetProcessHeap();

    /// <summary>
    /// Frees a block from HeapAlloc; it must be the same heap that allocated it.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int HeapFree(void* p0, uint p1, void* p2);

    /// <summary>
    /// p1 holds the allocation flags and p2 the byte count. It returns null on failure unless
    /// exceptions were requested in p1.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* HeapAlloc(void* p0, uint p1, uint p2);

    /// <summary>
    /// p0 is a connection handle, or INVALID_HANDLE_VALUE for all connections. p1 is an event
    /// handle signaled on a change, and p2 holds the flags that ToUnmanagedRascn produces.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint RasConnectionNotificationW(HRASCONN__* p0, void* p1, uint p2);

    /// <summary>
    /// The handle at p5 must be null before the call. When dialing fails a handle may still be
    /// written, and it must be hung up. p3 tells how p4 is interpreted; a null p4 makes the call
    /// synchronous.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint RasDialW(tagRASDIALEXTENSIONS* p0, char* p1, tagRASDIALPARAMSW* p2, uint p3, void* p4, HRASCONN__** p5);

    /// <summary>
    /// The size field of the first entry must be set first. p3 is the in/out byte count; when it is
    /// too small the call returns ERROR_BUFFER_TOO_SMALL with the size needed. p4 receives the
    /// number of entries.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint RasEnumEntriesW(char* p0, char* p1, tagRASENTRYNAMEW* p2, uint* p3, uint* p4);

    /// <summary>
    /// p0 is the phonebook path, null for the default, and p1 the entry name. The struct's mask,
    /// built with ToUnmanagedRascm, selects which fields are stored. A nonzero p3 clears the stored
    /// credentials instead.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint RasSetCredentialsW(char* p0, char* p1, tagRASCREDENTIALSW* p2, int p3);

    /// <summary>
    /// Removes the named entry from the phonebook in p0.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint RasDeleteEntryW(char* p0, char* p1);

    /// <summary>
    /// Sized like RasEnumEntriesW: set the struct size, pass the buffer bytes in p1, and read the
    /// count from p2.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint RasEnumConnectionsW(tagRASCONNW* p0, uint* p1, uint* p2);

    /// <summary>
    /// The struct size and mask are set before the call. On return the mask shows which fields were
    /// actually filled, and ToManagedRascm converts it.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint RasGetCredentialsW(char* p0, char* p1, tagRASCREDENTIALSW* p2);

    /// <summary>
    /// Case-sensitive, locale-aware comparison; 0 means equal.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int lstrcmpW(char* p0, char* p1);

    /// <summary>
    /// The options, type and protocol fields of the entry come from ToUnmanagedRaseo,
    /// ToUnmanagedRaset and ToUnmanagedRasnp. p3 is the entry size in bytes.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint RasSetEntryPropertiesW(char* p0, char* p1, tagRASENTRYW* p2, uint p3, byte* p4, uint p5);

    /// <summary>
    /// p2 counts the terminator, so at most p2 - 1 characters are copied. The result is always
    /// terminated, which makes this a truncating copy.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe char* lstrcpynW(char* p0, char* p1, int p2);

    /// <summary>
    /// The size field of p1 must be set before the call.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint RasGetConnectionStatistics(HRASCONN__* p0, _RAS_STATS* p1);

    /// <summary>
    /// Sized through the in/out byte count in p1, like the other RAS enumerations.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint RasGetCountryInfoW(RASCTRYINFO* p0, uint* p1);

    /// <summary>
    /// Same size-probe pattern as RasEnumConnectionsW.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint RasEnumDevicesW(tagRASDEVINFOW* p0, uint* p1, uint* p2);

    /// <summary>
    /// Returns before the link is fully down. Callers typically poll RasGetConnectStatusW until it
    /// reports the handle as invalid.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint RasHangUpW(HRASCONN__* p0);

    /// <summary>
    /// The struct size must be set first. The connection state it returns is reduced to a managed
    /// value by ToManagedRasconnstate.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint RasGetConnectStatusW(HRASCONN__* p0, tagRASCONNSTATUSW* p1);

    /// <summary>
    /// p3 is the in/out entry size; with a null p2 the call only reports the size needed. p4 and p5
    /// carry optional device data.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint RasGetEntryPropertiesW(char* p0, char* p1, tagRASENTRYW* p2, uint* p3, byte* p4, uint* p5);

    /// <summary>
    /// Writes the message for the RAS error p0 into p1. p2 is the buffer size in characters.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint RasGetErrorStringW(uint p0, char* p1, uint p2);

    /// <summary>
    /// Returns 0 when the name is valid and not yet used in the phonebook. Other results report a
    /// duplicate or an invalid name.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint RasValidateEntryNameW(char* p0, char* p1);

    /// <summary>
    /// Returns nonzero when a connection was made. It returns zero on cancel or error, with the
    /// error code placed in the dialog struct.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int RasDialDlgW(char* p0, char* p1, char* p2, tagRASDIALDLG* p3);

    /// <summary>
    /// Same result convention as RasDialDlgW. The dialog flags can include the value from
    /// ToUnmanagedRasedflag.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int RasEntryDlgW(char* p0, char* p1, tagRASENTRYDLGW* p2);

    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern uint GetCurrentThreadId();

    /// <summary>
    /// Returns the length written without the terminator. If p2 is too small, it returns the size
    /// needed with the terminator, and 0 on failure.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint GetShortPathNameW(char* p0, char* p1, uint p2);

    /// <summary>
    /// p0 is an access value from ToUnmanagedFileMap, p1 the inherit flag and p2 the mapping name.
    /// It returns null when no mapping of that name exists.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* OpenFileMappingW(uint p0, int p1, char* p2);

    /// <summary>
    /// p1 and p2 are the minimum and maximum working set sizes in bytes for the process handle p0.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SetProcessWorkingSetSize(void* p0, uint p1, uint p2);

    /// <summary>
    /// p1 nonzero selects manual reset and p2 the initial signaled state. If an event named p3
    /// already exists, that event is returned and GetLastError reports ERROR_ALREADY_EXISTS.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* CreateEventW(_SECURITY_ATTRIBUTES* p0, int p1, int p2, char* p3);

    /// <summary>
    /// p2 is a protection value from ToUnmanagedPage, and p3 and p4 are the high and low 32-bit
    /// words of the size. As with CreateEventW, an existing name returns that mapping.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* CreateFileMappingW(void* p0, _SECURITY_ATTRIBUTES* p1, uint p2, uint p3, uint p4, char* p5);

    /// <summary>
    /// Must follow InitializeSecurityDescriptor on the same buffer. With p1 nonzero and a null p2,
    /// the descriptor has a null DACL and grants everyone access to the object.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SetSecurityDescriptorDacl(void* p0, int p1, _ACL* p2, int p3);

    /// <summary>
    /// p1 is the revision and must be 1. p0 must point to a buffer large enough for a security
    /// descriptor.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int InitializeSecurityDescriptor(void* p0, uint p1);

    /// <summary>
    /// With a null p0 the call returns the executable's module. No load reference is added, so the
    /// handle must not be passed to FreeLibrary.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe HINSTANCE__* GetModuleHandleW(char* p0);

    /// <summary>
    /// p1 is the wait in milliseconds, and 0xFFFFFFFF waits forever. It returns 0 when the object
    /// is signaled, WAIT_TIMEOUT on timeout and 0xFFFFFFFF on failure.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint WaitForSingleObject(void* p0, uint p1);

    /// <summary>
    /// Each view from MapViewOfFile is unmapped once, before the mapping handle is closed.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int UnmapViewOfFile(void* p0);

    /// <summary>
    /// p1 is an access value from ToUnmanagedFileMap. p2 and p3 give the high and low words of the
    /// offset, which must be a multiple of the allocation granularity. A p4 of 0 maps to the end of
    /// the mapping.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* MapViewOfFile(void* p0, uint p1, uint p2, uint p3, uint p4);

    /// <summary>
    /// Returns a positive value for a message, 0 for WM_QUIT and -1 on error. A loop must stop on
    /// both 0 and -1, not only on 0.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetMessageW(tagMSG* p0, HWND__* p1, uint p2, uint p3);

    /// <summary>
    /// All windows of the class must be destroyed before the class can be unregistered.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int UnregisterClassW(char* p0, HINSTANCE__* p1);

    /// <summary>
    /// Queues the message and returns at once, without waiting for the window procedure.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int PostMessageW(HWND__* p0, uint p1, uint p2, int p3);

    /// <summary>
    /// Puts a manual-reset event back to nonsignaled.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ResetEvent(void* p0);

    /// <summary>
    /// Stops the thread wherever it is, without running its cleanup. p1 becomes its exit code.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int TerminateThread(void* p0, uint p1);

    /// <summary>
    /// p0 is the recipient handle, p1 the filter struct and p2 the flags. The returned handle goes
    /// to UnregisterDeviceNotification.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* RegisterDeviceNotificationW(void* p0, void* p1, uint p2);

    /// <summary>
    /// Signals the event and wakes its waiters.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SetEvent(void* p0);

    /// <summary>
    /// Messages such as WM_CREATE reach the class's window procedure before this call returns. Any
    /// state that procedure needs must exist beforehand.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe HWND__* CreateWindowExW(uint p0, char* p1, char* p2, uint p3, int p4, int p5, int p6, int p7, HWND__* p8, HMENU__* p9, HINSTANCE__* p10, void* p11);

    /// <summary>
    /// Returns the class atom, or 0 on failure, for example when the class name is already
    /// registered in this module.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe ushort RegisterClassW(tagWNDCLASSW* p0);

    /// <summary>
    /// Releases a handle from RegisterDeviceNotificationW.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int UnregisterDeviceNotification(void* p0);

    /// <summary>
    /// Default handling for any message the window procedure passes on; MessagePumpWindowProc
    /// returns its result.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int DefWindowProcW(HWND__* p0, uint p1, uint p2, int p3);

    /// <summary>
    /// Calls the window procedure of the message's window, such as MessagePumpWindowProc, and
    /// returns that procedure's result.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int DispatchMessageW(tagMSG* p0);

    /// <summary>
    /// Returns a CONFIGRET code, 0 on success. p1 is a device instance ID, and null selects the
    /// root of the device tree.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint CM_Locate_DevNodeW(uint* p0, char* p1, uint p2);

    /// <summary>
    /// Writes the parent devnode of p1 into p0; p2 holds flags and is 0.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint CM_Get_Parent(uint* p0, uint p1, uint p2);

    /// <summary>
    /// Writes the instance ID of devnode p0 into p1. p2 is the buffer length in characters.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint CM_Get_Device_IDW(uint p0, char* p1, uint p2, uint p3);

    /// <summary>
    /// p3 holds flags from ToUnmanagedDigcf. It returns INVALID_HANDLE_VALUE on failure, and the
    /// returned set is released with SetupDiDestroyDeviceInfoList.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* SetupDiGetClassDevsW(_GUID* p0, char* p1, HWND__* p2, uint p3);

    /// <summary>
    /// p1 is a zero-based index, and the size field of p2 must be set first. A zero result with
    /// ERROR_NO_MORE_ITEMS means the index has passed the last device, which is how enumeration
    /// loops end.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SetupDiEnumDeviceInfo(void* p0, uint p1, _SP_DEVINFO_DATA* p2);

    /// <summary>
    /// Frees a device set from SetupDiGetClassDevsW, after which its enumerated data is no longer
    /// valid.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SetupDiDestroyDeviceInfoList(void* p0);

    /// <summary>
    /// p3 is the buffer capacity in characters, and p4 receives the size needed, so a too-small
    /// buffer can be retried.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SetupDiGetDeviceInstanceIdW(void* p0, _SP_DEVINFO_DATA* p1, char* p2, uint p3, uint* p4);

    /// <summary>
    /// p0 is in milliseconds. A value of 0 gives up the rest of the time slice.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint p0);

    /// <summary>
    /// Compares two GUIDs and returns 1 for equal and 0 otherwise, in the int form of a Win32 BOOL
    /// rather than a managed bool.
    /// </summary>
    internal static unsafe int IsEqualGUID(_GUID* rguid1, _GUID* rguid2)
    {
        // Treats each GUID as raw bytes, so all of its fields are compared without regard to their
        // layout.
        byte* first = (byte*)rguid1;
        byte* second = (byte*)rguid2;
        // A GUID is always 16 bytes, so 16 passes cover all of it.
        for (uint index = 0u; index < 16u; index++)
        {
            if (first[index] != second[index])
            {
                // Stops at the first differing byte. For example, GUIDs that differ only in the
                // last byte return 0 on pass 15.
                return 0;
            }
        }
        // Reached only when all 16 bytes match.
        return 1;
    }

    internal static void LogInfo(string msg)
    {
        // Every log call in this class goes through Win32Common.Log with a trace level; this one
        // always uses Info.
        Galrotro.Base.Win32.Win32Common.Log(System.Diagnostics.TraceLevel.Info, msg);
    }

    internal static void LogError(string error)
    {
        // Same as LogInfo but at Error level.
        Galrotro.Base.Win32.Win32Common.Log(System.Diagnostics.TraceLevel.Error, error);
    }

    internal static unsafe string ToManagedString(char* nullTerminatedWchar)
    {
        // Reads up to the first null character. A null pointer yields the empty string rather than
        // an exception.
        return new string(nullTerminatedWchar);
    }

    internal static unsafe uint QueryCancelAutoplayAddRef(Galrotro.Base.Win32.CQueryCancelAutoplay* p)
    {
        // Atomically increments the int four bytes into the object and returns the new value, so a
        // count of 1 becomes 2 and 2 is returned. Concurrent callers each see a distinct result.
        return (uint)InterlockedIncrement((int*)((nint)p + 4));
    }

    internal static unsafe CNetCfgComponent* ConstructNetCfgComponent(CNetCfgComponent* p)
    {
        *(int*)p = 0;
        // The zero stored just above runs first, so the first slot holds zero unless this call
        // writes an allocator pointer there; its HRESULT is not examined.
        CoGetMalloc(1u, (IMalloc**)p);
        // Runs only after the allocator slot has been filled.
        InitializeNetCfgComponent(p);
        // Returns the same pointer it was given, so a caller can construct in place and use the
        // result directly.
        return p;
    }

    internal static unsafe void DestroyNetCfgComponent(CNetCfgComponent* p)
    {
    }

    internal static unsafe CNetConnection* ConstructNetConnection(CNetConnection* p)
    {
        // All setup is done by InitializeNetConnection; the pointer is returned unchanged.
        InitializeNetConnection(p);
        return p;
    }

    internal static unsafe void DestroyNetConnection(CNetConnection* p)
    {
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static bool CheckHResult(int hr, string strProcName)
    {
        string p;
        // HRESULT failures have the high bit set and are therefore negative as an int. Success
        // codes such as S_FALSE (1) count as success here.
        if (hr < 0)
        {
            // The same value prints twice, in decimal and as eight hex digits. For example, hr =
            // -2147467259 logs as "-2147467259 (0x80004005)", because X8 formats the
            // two's-complement bits of a negative int.
            p = string.Format("{0}: return => error: {1} (0x{1:X8})", (object)strProcName, (object)hr);
            // Failures are logged at Warning level, not Error.
            Galrotro.Base.Win32.Win32Common.Log(System.Diagnostics.TraceLevel.Warning, p);
            return false;
        }
        p = string.Format("{0}: return => OK!", (object)strProcName);
        Galrotro.Base.Win32.Win32Common.Log(System.Diagnostics.TraceLevel.Info, p);
        return true;
    }

    internal static void LogHResult(string strPrefix, int hr)
    {
        // The prefix is inserted with no separator, so callers include their own. The level is
        // always Info, even for a negative hr, and the value appears in decimal and hex as in
        // CheckHResult.
        Galrotro.Base.Win32.Win32Common.Log(System.Diagnostics.TraceLevel.Info, string.Format("{0}HRESULT = {1} (0x{1:X8})", (object)strPrefix, (object)hr));
    }

    internal static unsafe void ConfigureConnection(_GUID* pguidConnection)
    {
        // AcquireNetCfg can return null, and then nothing is configured and nothing is reported
        // here.
        INetCfg* p = AcquireNetCfg();
        if (p != null)
        {
            // Calls the overload that takes the acquired interface together with the connection
            // GUID.
            ConfigureConnection(p, pguidConnection);
            // The release runs only on the path where the acquire succeeded, so every acquired
            // interface is released once.
            ReleaseNetCfg(1, p);
        }
    }

    internal static uint ToUnmanagedIpAddress(System.Net.IPAddress @managed)
    {
        // A null argument throws here. An IPv4 address gives four bytes in network order.
        byte[] p = @managed.GetAddressBytes();
        return ((p[3] * 256u + p[2]) * 256u + p[1]) * 256u + p[0];
    }

    /// <summary>
    /// Sets up an MD5 context: it clears the two 32-bit words at byte offsets 16 and 20 and loads
    /// the four standard MD5 starting values into the words at offsets 0, 4, 8 and 12. The order of
    /// these stores does not matter.
    /// </summary>
    internal static unsafe void MD5Init(Galrotro.Base.Win32.MD5_CTX* context)
    {
        *(int*)((nint)context + 20) = 0;
        *(int*)((nint)context + 16) = 0;
        // m_state[0] = 0x67452301;
        *(int*)context = 1732584193;
        // m_state[1] = 0xefcdab89;
        *(int*)((nint)context + 4) = -271733879;
        // m_state[2] = 0x98badcfe;
        *(int*)((nint)context + 8) = -1732584194;
        // m_state[3] = 0x10325476;
        *(int*)((nint)context + 12) = 271733878;
    }

    /// <summary>
    /// Writes each 32-bit word of input as four little-endian bytes, so a word 0x12345678 becomes
    /// 78 56 34 12. len is a byte count and should be a multiple of four, because each pass writes
    /// four bytes; for the 16-byte MD5 digest, four state words produce 16 bytes.
    /// </summary>
    internal static unsafe void MD5Encode(byte* output, uint* input, uint len)
    {
        // i indexes words and j indexes bytes, so j is always 4*i.
        for (uint i = 0u, j = 0u; j < len; i++, j += 4u)
        {
            // Lowest byte first, which makes the output little-endian whatever the host byte
            // order.
            output[j] = (byte)(input[i] & 0xffu);
            output[j + 1u] = (byte)((input[i] >> 8) & 0xffu);
            output[j + 2u] = (byte)((input[i] >> 16) & 0xffu);
            output[j + 3u] = (byte)((input[i] >> 24) & 0xffu);
        }
    }

    /// <summary>
    /// Inverse of MD5Encode: each four bytes of input form one word, lowest byte first. For
    /// example, 01 02 03 04 becomes 0x04030201, and a 64-byte block becomes 16 words. len has the
    /// same multiple-of-four rule.
    /// </summary>
    internal static unsafe void MD5Decode(uint* output, byte* input, uint len)
    {
        for (uint i = 0u, j = 0u; j < len; i++, j += 4u)
        {
            // The shifts fix the byte order explicitly, so the result does not depend on host
            // endianness.
            output[i] = (uint)input[j] | ((uint)input[j + 1u] << 8) | ((uint)input[j + 2u] << 16) | ((uint)input[j + 3u] << 24);
        }
    }

    /// <summary>
    /// Maps managed credential-mask flags to the native RASCM bits: UserName to 1, Password to 2
    /// and Domain to 4. For example, UserName|Password gives 3; any other managed bits are ignored.
    /// </summary>
    internal static uint ToUnmanagedRascm(Galrotro.Base.Contracts.Win32Rascm @managed)
    {
        uint p = 0u;
        if ((@managed & Galrotro.Base.Contracts.Win32Rascm.Domain) != 0)
        {
            // Assigned rather than OR-ed, which is equivalent because p is still 0 at this point.
            p = 4u;
        }
        if ((@managed & Galrotro.Base.Contracts.Win32Rascm.Password) != 0)
        {
            p = p | 2u;
        }
        if ((@managed & Galrotro.Base.Contracts.Win32Rascm.UserName) != 0)
        {
            p = p | 1u;
        }
        return p;
    }

    /// <summary>
    /// Maps the notification kinds to the bits passed to RasConnectionNotificationW: Connection to
    /// 1 and Disconnection to 2, so both together give 3.
    /// </summary>
    internal static uint ToUnmanagedRascn(Galrotro.Base.Contracts.Win32Rascn @managed)
    {
        uint p = 0u;
        if ((@managed & Galrotro.Base.Contracts.Win32Rascn.Connection) != 0)
        {
            p = 1u;
        }
        if ((@managed & Galrotro.Base.Contracts.Win32Rascn.Disconnection) != 0)
        {
            p = p | 2u;
        }
        return p;
    }

    /// <summary>
    /// Builds the native entry options bitmask from the six managed flags. For example,
    /// ModemLights|RemoteDefaultGateway gives 256|16 = 272; all other option bits stay clear.
    /// </summary>
    internal static uint ToUnmanagedRaseo(Galrotro.Base.Contracts.Win32Raseo @managed)
    {
        uint p = 0u;
        if ((@managed & Galrotro.Base.Contracts.Win32Raseo.ModemLights) != 0)
        {
            p = 256u;
        }
        if ((@managed & Galrotro.Base.Contracts.Win32Raseo.PreviewPhoneNumber) != 0)
        {
            // 2097152 is 0x200000.
            p = p | 2097152u;
        }
        if ((@managed & Galrotro.Base.Contracts.Win32Raseo.PreviewUserPw) != 0)
        {
            // 16777216 is 0x1000000.
            p = p | 16777216u;
        }
        if ((@managed & Galrotro.Base.Contracts.Win32Raseo.RemoteDefaultGateway) != 0)
        {
            p = p | 16u;
        }
        if ((@managed & Galrotro.Base.Contracts.Win32Raseo.RequirePap) != 0)
        {
            // 262144 is 0x40000.
            p = p | 262144u;
        }
        if ((@managed & Galrotro.Base.Contracts.Win32Raseo.ShowDialingProgress) != 0)
        {
            // 67108864 is 0x4000000.
            p = p | 67108864u;
        }
        return p;
    }

    /// <summary>
    /// Maps an entry type by exact value, not as flags: Vpn gives 2 and Internet gives 4. Any other
    /// value, including a combination of the two, falls through to 0.
    /// </summary>
    internal static uint ToUnmanagedRaset(Galrotro.Base.Contracts.Win32Raset @managed)
    {
        switch (@managed)
        {
            case Galrotro.Base.Contracts.Win32Raset.Vpn:
                return 2u;
            case Galrotro.Base.Contracts.Win32Raset.Internet:
                return 4u;
        }
        return 0u;
    }

    /// <summary>
    /// Only the Ip flag is carried, as native bit 4. Every other managed protocol flag maps to 0.
    /// </summary>
    internal static uint ToUnmanagedRasnp(Galrotro.Base.Contracts.Win32Rasnp @managed)
    {
        int p = 0;
        if ((@managed & Galrotro.Base.Contracts.Win32Rasnp.Ip) != 0)
        {
            p = 4;
        }
        return (uint)p;
    }

    /// <summary>
    /// Inverse of ToUnmanagedRascm. Native bits other than 1, 2 and 4 are dropped, so 7 becomes
    /// Domain|Password|UserName and converts back to 7, while 8 becomes 0.
    /// </summary>
    internal static Galrotro.Base.Contracts.Win32Rascm ToManagedRascm(uint @unmanaged)
    {
        Galrotro.Base.Contracts.Win32Rascm p = 0;
        if ((@unmanaged & 4u) != 0u)
        {
            p = Galrotro.Base.Contracts.Win32Rascm.Domain;
        }
        if ((@unmanaged & 2u) != 0u)
        {
            p = p | Galrotro.Base.Contracts.Win32Rascm.Password;
        }
        if ((@unmanaged & 1u) != 0u)
        {
            p = p | Galrotro.Base.Contracts.Win32Rascm.UserName;
        }
        return p;
    }

    /// <summary>
    /// Reduces a connection state to two managed values. Every intermediate dialing or
    /// authentication state returns the enum's zero value, so callers cannot tell those states
    /// apart.
    /// </summary>
    internal static Galrotro.Base.Contracts.Win32Rasconnstate ToManagedRasconnstate(tagRASCONNSTATE @unmanaged)
    {
        switch (@unmanaged)
        {
            case tagRASCONNSTATE.RASCS_Connected:
                return Galrotro.Base.Contracts.Win32Rasconnstate.Connected;
            case tagRASCONNSTATE.RASCS_Disconnected:
                return Galrotro.Base.Contracts.Win32Rasconnstate.Disconnected;
        }
        return 0;
    }

    /// <summary>
    /// Inverse of ToUnmanagedRaseo. Only the same six bits are read, so 272|1 becomes
    /// ModemLights|RemoteDefaultGateway and converts back to 272, losing bit 1.
    /// </summary>
    internal static Galrotro.Base.Contracts.Win32Raseo ToManagedRaseo(uint @unmanaged)
    {
        Galrotro.Base.Contracts.Win32Raseo p = 0;
        if ((@unmanaged & 256u) != 0u)
        {
            p = Galrotro.Base.Contracts.Win32Raseo.ModemLights;
        }
        if ((@unmanaged & 2097152u) != 0u)
        {
            p = p | Galrotro.Base.Contracts.Win32Raseo.PreviewPhoneNumber;
        }
        if ((@unmanaged & 16777216u) != 0u)
        {
            p = p | Galrotro.Base.Contracts.Win32Raseo.PreviewUserPw;
        }
        if ((@unmanaged & 16u) != 0u)
        {
            p = p | Galrotro.Base.Contracts.Win32Raseo.RemoteDefaultGateway;
        }
        if ((@unmanaged & 262144u) != 0u)
        {
            p = p | Galrotro.Base.Contracts.Win32Raseo.RequirePap;
        }
        if ((@unmanaged & 67108864u) != 0u)
        {
            p = p | Galrotro.Base.Contracts.Win32Raseo.ShowDialingProgress;
        }
        return p;
    }

    /// <summary>
    /// Exact-value inverse of ToUnmanagedRaset. 2 and 4 map to Vpn and Internet; any other type
    /// value, such as 1, returns 0.
    /// </summary>
    internal static Galrotro.Base.Contracts.Win32Raset ToManagedRaset(uint @unmanaged)
    {
        switch (@unmanaged)
        {
            case 2:
                return Galrotro.Base.Contracts.Win32Raset.Vpn;
            case 4:
                return Galrotro.Base.Contracts.Win32Raset.Internet;
        }
        return 0;
    }

    /// <summary>
    /// Only native bit 4 is read, so values without it return 0.
    /// </summary>
    internal static Galrotro.Base.Contracts.Win32Rasnp ToManagedRasnp(uint @unmanaged)
    {
        Galrotro.Base.Contracts.Win32Rasnp p = 0;
        if ((@unmanaged & 4u) != 0u)
        {
            p = Galrotro.Base.Contracts.Win32Rasnp.Ip;
        }
        return p;
    }

    /// <summary>
    /// Copies the string into unmanaged memory with a terminator and stores the pointer in the
    /// first pointer-sized slot of p. A null string stores a zero pointer. The block belongs to p
    /// until DestroyUnmanagedString frees it.
    /// </summary>
    internal static unsafe Galrotro.Base.Win32.UnmanagedString* ConstructUnmanagedString(Galrotro.Base.Win32.UnmanagedString* p, string @managed)
    {
        // Starts at zero so that the catch block frees nothing when the allocation itself threw.
        nint @as = 0;
        try
        {
            @as = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(@managed);
            *(nint*)p = @as;
        }
        catch (System.Exception t)
        {
            Galrotro.Base.Win32.Win32Common.Log(System.Diagnostics.TraceLevel.Error, t.ToString());
            System.Runtime.InteropServices.Marshal.FreeHGlobal(@as);
            // Rethrows with throw; so the caller still sees the original exception and stack trace
            // after it has been logged.
            throw;
        }
        // Returns p unchanged, in constructor style.
        return p;
    }

    /// <summary>
    /// Frees the block stored by ConstructUnmanagedString. The slot is not cleared, so each
    /// constructed string must be destroyed exactly once and not read afterwards.
    /// </summary>
    internal static unsafe void DestroyUnmanagedString(Galrotro.Base.Win32.UnmanagedString* p)
    {
        System.Runtime.InteropServices.Marshal.FreeHGlobal(*(nint*)p);
    }

    /// <summary>
    /// Only NoRename is carried, as native bit 8. Other managed flags give 0.
    /// </summary>
    internal static uint ToUnmanagedRasedflag(Galrotro.Base.Contracts.Win32Rasedflag @managed)
    {
        int p = 0;
        if ((@managed & Galrotro.Base.Contracts.Win32Rasedflag.NoRename) != 0)
        {
            p = 8;
        }
        return (uint)p;
    }

    /// <summary>
    /// Exact-value mapping for mapping-view access: Write gives 2 and Read gives 4. Anything else,
    /// including the two combined, gives 0.
    /// </summary>
    internal static uint ToUnmanagedFileMap(Galrotro.Base.Contracts.Win32FileMap @managed)
    {
        switch (@managed)
        {
            case Galrotro.Base.Contracts.Win32FileMap.Write:
                return 2u;
            case Galrotro.Base.Contracts.Win32FileMap.Read:
                return 4u;
        }
        return 0u;
    }

    /// <summary>
    /// Exact-value mapping for mapping protection: ReadOnly gives 2 and ReadWrite gives 4. Any
    /// other value gives 0.
    /// </summary>
    internal static uint ToUnmanagedPage(Galrotro.Base.Contracts.Win32Page @managed)
    {
        switch (@managed)
        {
            case Galrotro.Base.Contracts.Win32Page.ReadOnly:
                return 2u;
            case Galrotro.Base.Contracts.Win32Page.ReadWrite:
                return 4u;
        }
        return 0u;
    }

    /// <summary>
    /// Window procedure for the pump's window. It hands every message to the pump singleton and
    /// then always returns DefWindowProcW's result. The singleton can therefore observe messages,
    /// but it cannot replace default handling or choose the return value.
    /// </summary>
    internal static unsafe int MessagePumpWindowProc(HWND__* hwnd, uint uMsg, uint wParam, int lParam)
    {
        // The singleton must refer to a live pump before the window exists, because messages
        // arrive while CreateWindowExW is still running.
        Galrotro.Base.CppInternals.OperatingSystemMessagePump.OperatingSystemMessagePump.singleton.WindowProc(hwnd, uMsg, wParam, lParam);
        return DefWindowProcW(hwnd, uMsg, wParam, lParam);
    }

    /// <summary>
    /// Thread entry point with the native thread-start shape. p is ignored; all state comes from
    /// the pump singleton, and the exit code is always 0.
    /// </summary>
    internal static unsafe uint MessagePumpMainThread(void* p)
    {
        Galrotro.Base.CppInternals.OperatingSystemMessagePump.OperatingSystemMessagePump.singleton.MainFunction();
        return 0u;
    }

    /// <summary>
    /// Second thread entry point with the same contract as MessagePumpMainThread, running the
    /// singleton's ExtraFunction.
    /// </summary>
    internal static unsafe uint MessagePumpExtraThread(void* p)
    {
        Galrotro.Base.CppInternals.OperatingSystemMessagePump.OperatingSystemMessagePump.singleton.ExtraFunction();
        return 0u;
    }

    /// <summary>
    /// Builds the native flags for SetupDiGetClassDevsW: Default gives 1, Present 2, AllClasses 4,
    /// Profile 8 and DeviceInterface 16. For example, Present|AllClasses gives 6.
    /// </summary>
    internal static uint ToUnmanagedDigcf(Galrotro.Base.Contracts.Win32Digcf @managed)
    {
        uint p = 0u;
        if ((@managed & Galrotro.Base.Contracts.Win32Digcf.AllClasses) != 0)
        {
            p = 4u;
        }
        if ((@managed & Galrotro.Base.Contracts.Win32Digcf.Default) != 0)
        {
            p = p | 1u;
        }
        if ((@managed & Galrotro.Base.Contracts.Win32Digcf.DeviceInterface) != 0)
        {
            p = p | 16u;
        }
        if ((@managed & Galrotro.Base.Contracts.Win32Digcf.Present) != 0)
        {
            p = p | 2u;
        }
        if ((@managed & Galrotro.Base.Contracts.Win32Digcf.Profile) != 0)
        {
            p = p | 8u;
        }
        return p;
    }
}
