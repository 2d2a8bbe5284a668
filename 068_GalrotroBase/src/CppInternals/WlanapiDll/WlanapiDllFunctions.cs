/*
 * Gives the rest of the program WLAN access through one shared instance, with the library loaded
 * at run time. LoadWlanapiDll resolves sixteen entry points by name into NativeMethods, and
 * OpenHandle then opens a client handle and registers OnNotification with it. Each public Cli
 * method hands a lambda to Call, which runs it under threadingLock with that handle, and only
 * while loaded is set. Results come back as library-allocated lists and strings, which are read at
 * fixed byte offsets and then released with WlanFreeMemory. CloseHandle clears the handle before
 * closing it, so a repeated close does not reach the library.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Galrotro.Base.Contracts;
using Galrotro.Base.Win32;

namespace Galrotro.Base.CppInternals.WlanapiDll
{
    /// <summary>
    /// The other half of WlanapiDll (the first half comes from 070): the single instance, the
    /// loading of wlanapi.dll and its functions by name, the client handle with its connection
    /// notification, and the WLAN calls. The library is loaded at run time, so the program also
    /// runs where it is missing. Each call goes to the library only while it is loaded; otherwise
    /// it is logged and gives false.
    /// </summary>
    internal unsafe partial class WlanapiDll
    {
        /// <summary>
        /// The client version is requested when the handle is opened. The version the library
        /// actually negotiates is not checked afterwards.
        /// </summary>
        private const uint WLAN_CLIENT_VERSION_VISTA = 2;
        private const uint ERROR_SUCCESS = 0;
        /// <summary>
        /// This code is the one failure that OpenHandle and CloseHandle report separately, as
        /// ServiceNotActive, instead of a generic handle failure.
        /// </summary>
        private const uint ERROR_SERVICE_NOT_ACTIVE = 1062;
        private const uint WLAN_NOTIFICATION_SOURCE_ACM = 0x00000008;
        /// <summary>
        /// Only notifications with this code from the ACM source reach ConnectingFailed.
        /// OnNotification ignores all others.
        /// </summary>
        private const uint WLAN_NOTIFICATION_ACM_CONNECTION_ATTEMPT_FAIL = 11;
        private const uint WLAN_AVAILABLE_NETWORK_INCLUDE_ALL_ADHOC_PROFILES = 0x00000001;
        private const uint WLAN_AVAILABLE_NETWORK_INCLUDE_ALL_MANUAL_HIDDEN_PROFILES = 0x00000002;
        private const uint WLAN_AVAILABLE_NETWORK_CONNECTED = 0x00000001;
        private const uint WLAN_AVAILABLE_NETWORK_HAS_PROFILE = 0x00000002;
        private const uint WLAN_PROFILE_GROUP_POLICY = 0x00000001;
        private const uint WLAN_PROFILE_USER = 0x00000002;
        private const uint WLAN_CONNECTION_MODE_PROFILE = 0;
        private const uint DOT11_BSS_TYPE_ANY = 3;
        /// <summary>
        /// The securable object whose descriptor CliWlanGetSecuritySettings and
        /// CliWlanSetSecuritySettings read and write: the order of the all-user profiles, which
        /// CliWlanSetProfileList and CliWlanSetProfilePosition change.
        /// </summary>
        private const uint WLAN_SECURE_ALL_USER_PROFILES_ORDER = 8;
        private const int WLAN_MAX_NAME_LENGTH = 256;
        private const int DOT11_SSID_MAX_LENGTH = 32;
        /// <summary>
        /// The header of every WLAN list is two 32-bit values, the item count and the current
        /// index, so the items start at byte 8.
        /// </summary>
        private const int ListHeaderSize = 8;
        /// <summary>
        /// Each interface entry is a 16-byte GUID, a name of 256 UTF-16 chars (512 bytes) and a
        /// 4-byte state: 16 + 512 + 4 = 532 bytes.
        /// </summary>
        private const int InterfaceInfoSize = 16 + 2 * WLAN_MAX_NAME_LENGTH + 4;
        /// <summary>
        /// The stride of one available-network entry. ReadAvailableNetwork reads its fields at
        /// offsets up to 620, the flags word.
        /// </summary>
        private const int AvailableNetworkSize = 628;
        /// <summary>
        /// Each profile entry is a 512-byte name followed by 4 bytes of flags, 516 bytes in all.
        /// </summary>
        private const int ProfileInfoSize = 2 * WLAN_MAX_NAME_LENGTH + 4;

        private static readonly object singletonLock = new object();
        private static WlanapiDll singleton = null;

        /// <summary>
        /// The multicast delegate behind the ConnectingFailed event. OnNotification hands it,
        /// possibly null, to the delegate handler.
        /// </summary>
        private Action<Guid, string, string> connectingFailed = null;
        /// <summary>
        /// Kept here so that the callback given to the library is not collected while registered.
        /// </summary>
        private WlanNotificationCallback notificationCallback;

        /// <summary>
        /// The single instance is created by the first call, with the delegate handler and the
        /// prerequisite tracking of that call; it unloads the library when the WLAN service stops.
        /// </summary>
        public static WlanapiDll GetObject(IL0DelegateHandler delegateHandler, IL0PrerequisiteTracking prerequisiteTracking)
        {
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new WlanapiDll(delegateHandler, prerequisiteTracking);
                    // The subscription happens only when the instance is created. Later calls
                    // return the same instance and ignore the handler and tracking they pass in.
                    prerequisiteTracking.WlanServiceStatusChanged += singleton.OnWlanServiceStatusChanged;
                }

                return singleton;
            }
        }

        #region IWin32WlanapiDll events
        public virtual event Action<Guid, string, string> ConnectingFailed
        {
            // Delegate.Combine and Delegate.Remove build new multicast delegates. Removing a
            // handler that was never added leaves the list unchanged.
            add { this.connectingFailed = (Action<Guid, string, string>)Delegate.Combine(this.connectingFailed, value); }
            remove { this.connectingFailed = (Action<Guid, string, string>)Delegate.Remove(this.connectingFailed, value); }
        }
        #endregion

        #region native functions of wlanapi.dll
        /// <summary>
        /// The delegate types below have the native signatures and are bound to the resolved
        /// function pointers by GetFunction. Those whose CharSet is Unicode marshal their strings
        /// as UTF-16.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint WlanOpenHandleFunction(uint dwClientVersion, IntPtr pReserved, out uint pdwNegotiatedVersion, out IntPtr phClientHandle);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint WlanCloseHandleFunction(IntPtr hClientHandle, IntPtr pReserved);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void WlanFreeMemoryFunction(IntPtr pMemory);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint WlanEnumInterfacesFunction(IntPtr hClientHandle, IntPtr pReserved, out IntPtr ppInterfaceList);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint WlanGetAvailableNetworkListFunction(IntPtr hClientHandle, ref Guid pInterfaceGuid, uint dwFlags, IntPtr pReserved, out IntPtr ppAvailableNetworkList);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint WlanGetProfileListFunction(IntPtr hClientHandle, ref Guid pInterfaceGuid, IntPtr pReserved, out IntPtr ppProfileList);

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate uint WlanGetProfileFunction(IntPtr hClientHandle, ref Guid pInterfaceGuid, string strProfileName, IntPtr pReserved, out IntPtr pstrProfileXml, IntPtr pdwFlags, IntPtr pdwGrantedAccess);

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate uint WlanSetProfileFunction(IntPtr hClientHandle, ref Guid pInterfaceGuid, uint dwFlags, string strProfileXml, string strAllUserProfileSecurity, int bOverwrite, IntPtr pReserved, out uint pdwReasonCode);

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate uint WlanDeleteProfileFunction(IntPtr hClientHandle, ref Guid pInterfaceGuid, string strProfileName, IntPtr pReserved);

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate uint WlanSetProfileListFunction(IntPtr hClientHandle, ref Guid pInterfaceGuid, uint dwItems, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] strProfileNames, IntPtr pReserved);

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate uint WlanSetProfilePositionFunction(IntPtr hClientHandle, ref Guid pInterfaceGuid, string strProfileName, uint dwPosition, IntPtr pReserved);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint WlanConnectFunction(IntPtr hClientHandle, ref Guid pInterfaceGuid, ref WLAN_CONNECTION_PARAMETERS pConnectionParameters, IntPtr pReserved);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint WlanDisconnectFunction(IntPtr hClientHandle, ref Guid pInterfaceGuid, IntPtr pReserved);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint WlanRegisterNotificationFunction(IntPtr hClientHandle, uint dwNotifSource, int bIgnoreDuplicate, WlanNotificationCallback funcCallback, IntPtr pCallbackContext, IntPtr pReserved, out uint pdwPrevNotifSource);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint WlanGetSecuritySettingsFunction(IntPtr hClientHandle, uint SecurableObject, out uint pValueType, out IntPtr pstrCurrentSDDL, out uint pdwGrantedAccess);

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private delegate uint WlanSetSecuritySettingsFunction(IntPtr hClientHandle, uint SecurableObject, string strModifiedSDDL);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void WlanNotificationCallback(IntPtr pNotificationData, IntPtr pContext);

        /// <summary>
        /// Because the struct's CharSet is Unicode, strProfile is marshalled as a pointer to a
        /// UTF-16 string for the duration of the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WLAN_CONNECTION_PARAMETERS
        {
            public uint wlanConnectionMode;
            public string strProfile;
            public IntPtr pDot11Ssid;
            public IntPtr pDesiredBssidList;
            public uint dot11BssType;
            public uint dwFlags;
        }

        /// <summary>
        /// The loaded library and its functions, in the order of the names in
        /// WlanapiFunctionNames. The pointers are shared by all instances.
        /// </summary>
        private static class NativeMethods
        {
            internal static void* WlanapiModule;
            internal static void* WlanapiEntry1;
            internal static void* WlanapiEntry2;
            internal static void* WlanapiEntry3;
            internal static void* WlanapiEntry4;
            internal static void* WlanapiEntry5;
            internal static void* WlanapiEntry6;
            internal static void* WlanapiEntry7;
            internal static void* WlanapiEntry8;
            internal static void* WlanapiEntry9;
            internal static void* WlanapiEntry10;
            internal static void* WlanapiEntry11;
            internal static void* WlanapiEntry12;
            internal static void* WlanapiEntry13;
            internal static void* WlanapiEntry14;
            internal static void* WlanapiEntry15;
            internal static void* WlanapiEntry16;

            /// <summary>
            /// Goes straight to Imports.FreeLibrary with the given module pointer.
            /// </summary>
            internal static int FreeLibrary(void* module)
            {
                return Imports.FreeLibrary(module);
            }
        }

        /// <summary>
        /// Entry i of NativeMethods (counting from 1) holds the function at index i-1 of this
        /// array. For example, WlanConnect at index 11 ends up in WlanapiEntry12.
        /// </summary>
        private static readonly string[] WlanapiFunctionNames =
        {
            "WlanOpenHandle", "WlanCloseHandle", "WlanFreeMemory", "WlanEnumInterfaces",
            "WlanGetAvailableNetworkList", "WlanGetProfileList", "WlanGetProfile", "WlanSetProfile",
            "WlanDeleteProfile", "WlanSetProfileList", "WlanSetProfilePosition", "WlanConnect",
            "WlanDisconnect", "WlanRegisterNotification", "WlanGetSecuritySettings", "WlanSetSecuritySettings"
        };

        private static T GetFunction<T>(void* entry) where T : class
        {
            // A new delegate is built over the raw pointer on every call. The double cast is
            // needed because T is only constrained to class.
            return (T)(object)Marshal.GetDelegateForFunctionPointer(new IntPtr(entry), typeof(T));
        }
        #endregion

        #region WlanapiDll public Win32 wrapper methods
        public virtual bool CliWlanConnect(Guid interfaceId, string profileName)
        {
            return Call("CliWlanConnect", "WlanConnect", handle =>
            {
                // Profile mode with no SSID, no BSSID list and any BSS type connects with the
                // settings of the named profile.
                var parameters = new WLAN_CONNECTION_PARAMETERS();
                parameters.wlanConnectionMode = WLAN_CONNECTION_MODE_PROFILE;
                parameters.strProfile = profileName;
                parameters.pDot11Ssid = IntPtr.Zero;
                parameters.pDesiredBssidList = IntPtr.Zero;
                parameters.dot11BssType = DOT11_BSS_TYPE_ANY;
                parameters.dwFlags = 0;
                return GetFunction<WlanConnectFunction>(NativeMethods.WlanapiEntry12)(handle, ref interfaceId, ref parameters, IntPtr.Zero);
            });
        }

        public virtual bool CliWlanDeleteProfile(Guid interfaceId, string profileName)
        {
            return Call("CliWlanDeleteProfile", "WlanDeleteProfile", handle =>
                GetFunction<WlanDeleteProfileFunction>(NativeMethods.WlanapiEntry9)(handle, ref interfaceId, profileName, IntPtr.Zero));
        }

        public virtual bool CliWlanDisconnect(Guid interfaceId)
        {
            return Call("CliWlanDisconnect", "WlanDisconnect", handle =>
                GetFunction<WlanDisconnectFunction>(NativeMethods.WlanapiEntry13)(handle, ref interfaceId, IntPtr.Zero));
        }

        public virtual bool CliWlanEnumInterfaces(IList<Guid> interfaceIds)
        {
            if (interfaceIds == null)
            {
                throw new ArgumentNullException("interfaceIds");
            }
            interfaceIds.Clear();
            return Call("CliWlanEnumInterfaces", "WlanEnumInterfaces", handle =>
            {
                IntPtr list;
                uint error = GetFunction<WlanEnumInterfacesFunction>(NativeMethods.WlanapiEntry4)(handle, IntPtr.Zero, out list);
                if (error == ERROR_SUCCESS)
                {
                    // Only the GUID at offset 0 of each 532-byte entry is kept. The name and state
                    // are skipped.
                    ReadList(list, InterfaceInfoSize, item => interfaceIds.Add(ReadGuid(item, 0)));
                }
                return error;
            });
        }

        public virtual bool CliWlanGetAvailableNetworkList(Guid interfaceId, bool adhocProfiles, bool manualHiddenProfiles, IList<IWin32WlanAvailableNetwork> networks)
        {
            if (networks == null)
            {
                throw new ArgumentNullException("networks");
            }
            networks.Clear();
            // Each flag is set independently. With both options true the flags are 0x1 | 0x2 =
            // 0x3, and with both false they are 0.
            uint flags = (adhocProfiles ? WLAN_AVAILABLE_NETWORK_INCLUDE_ALL_ADHOC_PROFILES : 0)
                | (manualHiddenProfiles ? WLAN_AVAILABLE_NETWORK_INCLUDE_ALL_MANUAL_HIDDEN_PROFILES : 0);
            return Call("CliWlanGetAvailableNetworkList", "WlanGetAvailableNetworkList", handle =>
            {
                IntPtr list;
                uint error = GetFunction<WlanGetAvailableNetworkListFunction>(NativeMethods.WlanapiEntry5)(handle, ref interfaceId, flags, IntPtr.Zero, out list);
                if (error == ERROR_SUCCESS)
                {
                    // Every native entry becomes one network in list order, and the native list is
                    // freed after the last one is read.
                    ReadList(list, AvailableNetworkSize, item => networks.Add(ReadAvailableNetwork(item)));
                }
                return error;
            });
        }

        public virtual bool CliWlanGetProfile(Guid interfaceId, string profileName, out string profileXml)
        {
            // Holds the lambda's result, so that profileXml comes back null whenever the call
            // fails or throws.
            string xml = null;
            bool result = Call("CliWlanGetProfile", "WlanGetProfile", handle =>
            {
                IntPtr text;
                uint error = GetFunction<WlanGetProfileFunction>(NativeMethods.WlanapiEntry7)(handle, ref interfaceId, profileName, IntPtr.Zero, out text, IntPtr.Zero, IntPtr.Zero);
                if (error == ERROR_SUCCESS)
                {
                    xml = Marshal.PtrToStringUni(text);
                    // The text is copied into a managed string first, because the native buffer is
                    // freed right after.
                    FreeMemory(text);
                }
                return error;
            });
            profileXml = xml;
            return result;
        }

        public virtual bool CliWlanGetProfileList(Guid interfaceId, IList<IWin32WlanProfileInfo> profiles)
        {
            if (profiles == null)
            {
                throw new ArgumentNullException("profiles");
            }
            profiles.Clear();
            return Call("CliWlanGetProfileList", "WlanGetProfileList", handle =>
            {
                IntPtr list;
                uint error = GetFunction<WlanGetProfileListFunction>(NativeMethods.WlanapiEntry6)(handle, ref interfaceId, IntPtr.Zero, out list);
                if (error == ERROR_SUCCESS)
                {
                    ReadList(list, ProfileInfoSize, item =>
                    {
                        // The flags sit right after the 256-char name, at byte 512 of each entry.
                        // A profile can carry both the group policy and the user bit.
                        uint profileFlags = (uint)Marshal.ReadInt32(item, 2 * WLAN_MAX_NAME_LENGTH);
                        var profile = new Win32WlanProfileInfo();
                        profile.ProfileName = Marshal.PtrToStringUni(item);
                        profile.IsGroupPolicyProfile = (profileFlags & WLAN_PROFILE_GROUP_POLICY) != 0;
                        profile.IsUserProfile = (profileFlags & WLAN_PROFILE_USER) != 0;
                        profiles.Add(profile);
                    });
                }
                return error;
            });
        }

        /// <summary>
        /// Gives the security descriptor (SDDL) of the all-user profile order and the access the
        /// caller has to it.
        /// </summary>
        public virtual bool CliWlanGetSecuritySettings(out string currentSddl, out int wlanReadAccess)
        {
            string sddl = null;
            // Zero access and a null SDDL are returned whenever the lambda does not succeed.
            int access = 0;
            bool result = Call("CliWlanGetSecuritySettings", "WlanGetSecuritySettings", handle =>
            {
                uint valueType;
                IntPtr text;
                uint grantedAccess;
                // The value type reported by the library is read but not used.
                uint error = GetFunction<WlanGetSecuritySettingsFunction>(NativeMethods.WlanapiEntry15)(handle, WLAN_SECURE_ALL_USER_PROFILES_ORDER, out valueType, out text, out grantedAccess);
                if (error == ERROR_SUCCESS)
                {
                    sddl = Marshal.PtrToStringUni(text);
                    access = (int)grantedAccess;
                    FreeMemory(text);
                }
                return error;
            });
            currentSddl = sddl;
            wlanReadAccess = access;
            return result;
        }

        public virtual bool CliWlanSetProfile(Guid interfaceId, string profileXml, bool overwrite)
        {
            return Call("CliWlanSetProfile", "WlanSetProfile", handle =>
            {
                uint reasonCode;
                // Flags 0 and a null all-user security string are passed. The overwrite choice
                // becomes the native BOOL values 1 or 0.
                uint error = GetFunction<WlanSetProfileFunction>(NativeMethods.WlanapiEntry8)(handle, ref interfaceId, 0, profileXml, null, overwrite ? 1 : 0, IntPtr.Zero, out reasonCode);
                if (error != ERROR_SUCCESS)
                {
                    // The reason code is logged here in addition to the error that Call logs, so a
                    // failed set produces two log entries.
                    LogFunctionAndError("CliWlanSetProfile", "WlanSetProfile reason", reasonCode);
                }
                return error;
            });
        }

        public virtual bool CliWlanSetProfileList(Guid interfaceId, IList<string> profileNames)
        {
            if (profileNames == null)
            {
                throw new ArgumentNullException("profileNames");
            }
            // The names are copied into an array so that the count passed to the library matches
            // the array that is marshalled.
            string[] names = new List<string>(profileNames).ToArray();
            return Call("CliWlanSetProfileList", "WlanSetProfileList", handle =>
                GetFunction<WlanSetProfileListFunction>(NativeMethods.WlanapiEntry10)(handle, ref interfaceId, (uint)names.Length, names, IntPtr.Zero));
        }

        public virtual bool CliWlanSetProfilePosition(Guid interfaceId, string profileName, int position)
        {
            return Call("CliWlanSetProfilePosition", "WlanSetProfilePosition", handle =>
                GetFunction<WlanSetProfilePositionFunction>(NativeMethods.WlanapiEntry11)(handle, ref interfaceId, profileName, (uint)position, IntPtr.Zero));
        }

        public virtual bool CliWlanSetSecuritySettings(string modifiedSddl)
        {
            return Call("CliWlanSetSecuritySettings", "WlanSetSecuritySettings", handle =>
                GetFunction<WlanSetSecuritySettingsFunction>(NativeMethods.WlanapiEntry16)(handle, WLAN_SECURE_ALL_USER_PROFILES_ORDER, modifiedSddl));
        }
        #endregion

        #region WlanapiDll helper methods
        /// <summary>
        /// Runs one WLAN call under the lock with the client handle; false when the library is not
        /// loaded, the call fails or it throws.
        /// </summary>
        private bool Call(string cliFunctionName, string win32FunctionName, Func<IntPtr, uint> call)
        {
            // Serializes all calls on this instance with loading and unloading state kept under
            // the same lock. It is held for the whole native call.
            lock (this.threadingLock)
            {
                try
                {
                    if (!this.loaded)
                    {
                        LogError(cliFunctionName + ": wlanapi not loaded");
                        return false;
                    }
                    // The client handle is passed to every wrapped call, and the returned code
                    // decides the result.
                    uint error = call((IntPtr)this.clientHandle);
                    if (error != ERROR_SUCCESS)
                    {
                        // Only non-zero codes are logged. The lambdas may already have logged
                        // extra detail.
                        LogFunctionAndError(cliFunctionName, win32FunctionName, error);
                        return false;
                    }
                    return true;
                }
                catch (Exception e)
                {
                    LogError(e.ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// Loads wlanapi.dll and looks up its functions; if one is missing the library is freed
        /// again and nothing stays loaded.
        /// </summary>
        private bool LoadWlanapiDll()
        {
            try
            {
                // The file name is pinned only for the duration of the load call.
                fixed (char* lpFileName = "wlanapi.dll")
                {
                    NativeMethods.WlanapiModule = Imports.LoadLibraryW(lpFileName);
                }
                if (NativeMethods.WlanapiModule == null)
                {
                    LogFunctionAndLastError("LoadWlanapiDll", "LoadLibrary");
                    return false;
                }

                // The pointers are collected in a local array first, so the static entries change
                // only after all sixteen names resolve.
                void*[] entries = new void*[WlanapiFunctionNames.Length];
                for (int i = 0; i < entries.Length; i++)
                {
                    entries[i] = Imports.GetProcAddress(NativeMethods.WlanapiModule, WlanapiFunctionNames[i]);
                    if (entries[i] == null)
                    {
                        LogFunctionAndLastError("LoadWlanapiDll", "GetProcAddress " + WlanapiFunctionNames[i]);
                        // The module is freed as soon as any one name fails to resolve, so a
                        // partial set of entries is never published.
                        FreeWlanapiDll();
                        return false;
                    }
                }
                NativeMethods.WlanapiEntry1 = entries[0];
                NativeMethods.WlanapiEntry2 = entries[1];
                NativeMethods.WlanapiEntry3 = entries[2];
                NativeMethods.WlanapiEntry4 = entries[3];
                NativeMethods.WlanapiEntry5 = entries[4];
                NativeMethods.WlanapiEntry6 = entries[5];
                NativeMethods.WlanapiEntry7 = entries[6];
                NativeMethods.WlanapiEntry8 = entries[7];
                NativeMethods.WlanapiEntry9 = entries[8];
                NativeMethods.WlanapiEntry10 = entries[9];
                NativeMethods.WlanapiEntry11 = entries[10];
                NativeMethods.WlanapiEntry12 = entries[11];
                NativeMethods.WlanapiEntry13 = entries[12];
                NativeMethods.WlanapiEntry14 = entries[13];
                NativeMethods.WlanapiEntry15 = entries[14];
                NativeMethods.WlanapiEntry16 = entries[15];
                return true;
            }
            catch (Exception e)
            {
                LogError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Opens the client handle and registers for the connection notifications of the auto
        /// configuration module; ServiceNotActive when the WLAN service is not running.
        /// </summary>
        private Win32WlanApiLoadingResult OpenHandle()
        {
            try
            {
                uint negotiatedVersion;
                IntPtr handle;
                // Uses entry 1, so LoadWlanapiDll must have succeeded before this runs.
                uint error = GetFunction<WlanOpenHandleFunction>(NativeMethods.WlanapiEntry1)(WLAN_CLIENT_VERSION_VISTA, IntPtr.Zero, out negotiatedVersion, out handle);
                if (error != ERROR_SUCCESS)
                {
                    LogFunctionAndError("OpenHandle", "WlanOpenHandle", error);
                    return (error == ERROR_SERVICE_NOT_ACTIVE) ? Win32WlanApiLoadingResult.ServiceNotActive : Win32WlanApiLoadingResult.HandleNotOpened;
                }
                // The handle is stored before registration, so it stays usable even if
                // registration fails.
                this.clientHandle = handle;

                // The delegate is stored in the field before it is passed to the library, so it
                // remains referenced for as long as the registration lasts.
                this.notificationCallback = OnNotification;
                uint previousSource;
                // The duplicate flag 1 asks the library to suppress repeated notifications. The
                // previous source is not used.
                error = GetFunction<WlanRegisterNotificationFunction>(NativeMethods.WlanapiEntry14)(handle, WLAN_NOTIFICATION_SOURCE_ACM, 1, this.notificationCallback, IntPtr.Zero, IntPtr.Zero, out previousSource);
                if (error != ERROR_SUCCESS)
                {
                    // Without the notification only ConnectingFailed stays silent; the handle is
                    // kept.
                    LogFunctionAndError("OpenHandle", "WlanRegisterNotification", error);
                }
                return Win32WlanApiLoadingResult.Success;
            }
            catch (Exception e)
            {
                LogError(e.ToString());
                return Win32WlanApiLoadingResult.HandleNotOpened;
            }
        }

        /// <summary>
        /// Closing the handle also ends its notifications.
        /// </summary>
        private Win32WlanApiUnloadingResult CloseHandle()
        {
            try
            {
                // The field is cleared before the close call, so a failing close does not leave
                // the old handle behind. A second close finds zero and returns Success without
                // calling the library.
                IntPtr handle = (IntPtr)this.clientHandle;
                this.clientHandle = IntPtr.Zero;
                // When there is no handle, or WlanCloseHandle was never resolved, there is nothing
                // to close, and this counts as success.
                if (handle == IntPtr.Zero || NativeMethods.WlanapiEntry2 == null)
                {
                    return Win32WlanApiUnloadingResult.Success;
                }
                uint error = GetFunction<WlanCloseHandleFunction>(NativeMethods.WlanapiEntry2)(handle, IntPtr.Zero);
                if (error != ERROR_SUCCESS)
                {
                    LogFunctionAndError("CloseHandle", "WlanCloseHandle", error);
                    return (error == ERROR_SERVICE_NOT_ACTIVE) ? Win32WlanApiUnloadingResult.ServiceNotActive : Win32WlanApiUnloadingResult.HandleNotClosed;
                }
                return Win32WlanApiUnloadingResult.Success;
            }
            catch (Exception e)
            {
                LogError(e.ToString());
                return Win32WlanApiUnloadingResult.HandleNotClosed;
            }
        }

        /// <summary>
        /// Called by the library on a thread of its own. A failed connection attempt is passed on
        /// with the interface, the profile name and the SSID it was for.
        /// </summary>
        private void OnNotification(IntPtr pNotificationData, IntPtr pContext)
        {
            try
            {
                // WLAN_NOTIFICATION_DATA: source, code, interface guid, data size, data.
                uint source = (uint)Marshal.ReadInt32(pNotificationData, 0);
                // The notification code sits at byte 4, right after the 4-byte source.
                uint code = (uint)Marshal.ReadInt32(pNotificationData, 4);
                if (source != WLAN_NOTIFICATION_SOURCE_ACM || code != WLAN_NOTIFICATION_ACM_CONNECTION_ATTEMPT_FAIL)
                {
                    return;
                }
                // The interface GUID follows the source and the code, at byte 8.
                Guid interfaceId = ReadGuid(pNotificationData, 8);
                // Source, code, GUID and data size take 4+4+16+4 = 28 bytes. The data pointer is
                // at 28 on 32-bit and, after alignment, at 32 on 64-bit.
                IntPtr data = Marshal.ReadIntPtr(pNotificationData, IntPtr.Size == 8 ? 32 : 28);
                // WLAN_CONNECTION_NOTIFICATION_DATA: mode, profile name, SSID.
                string profileName = Marshal.PtrToStringUni(data + 4);
                // The SSID follows the 512-byte profile name, at byte 4 + 512 = 516.
                string ssid = ReadSsid(data, 4 + 2 * WLAN_MAX_NAME_LENGTH);
                // The event is raised through the delegate handler rather than on the library's
                // thread. A null delegate is passed along as it is.
                this.delegateHandler.AsyncInvoke(this.connectingFailed, interfaceId, profileName, ssid);
            }
            catch (Exception e)
            {
                // Exceptions are logged and never allowed to reach the library's thread.
                LogError(e.ToString());
            }
        }

        private static Win32WlanAvailableNetwork ReadAvailableNetwork(IntPtr item)
        {
            // The SSID length sits at byte 512, right after the 512-byte profile name. A length of
            // 0 marks a wildcard SSID.
            uint ssidLength = (uint)Marshal.ReadInt32(item, 512);
            // The SSID takes 4 + 32 bytes, so the BSS type starts at 512 + 36 = 548.
            uint bssType = (uint)Marshal.ReadInt32(item, 548);
            uint flags = (uint)Marshal.ReadInt32(item, 620);
            var network = new Win32WlanAvailableNetwork();
            // For networks without a profile the name field is empty, and this gives an empty
            // string.
            network.ProfileName = Marshal.PtrToStringUni(item);
            network.WildcardSsid = ssidLength == 0;
            network.Ssid = ReadSsid(item, 512);
            // Only the native values 1 and 2 get their own BSS type. Every other value becomes
            // Other.
            network.BssType = bssType == 1 ? Win32Dot11BssType.Infrastructure : bssType == 2 ? Win32Dot11BssType.AdHoc : Win32Dot11BssType.Other;
            // Byte 556 is read as a BOOL. Any non-zero value counts as connectable.
            network.Connectable = Marshal.ReadInt32(item, 556) != 0;
            // The signal quality at byte 604 is copied as it stands.
            network.SignalQuality = Marshal.ReadInt32(item, 604);
            network.SecurityEnabled = Marshal.ReadInt32(item, 608) != 0;
            network.AuthAlgorithm = ToAuthAlgorithm((uint)Marshal.ReadInt32(item, 612));
            network.CipherAlgorithm = ToCipherAlgorithm((uint)Marshal.ReadInt32(item, 616));
            network.Connected = (flags & WLAN_AVAILABLE_NETWORK_CONNECTED) != 0;
            network.HasProfile = (flags & WLAN_AVAILABLE_NETWORK_HAS_PROFILE) != 0;
            return network;
        }

        private static Win32Dot11AuthAlgorithm ToAuthAlgorithm(uint algorithm)
        {
            switch (algorithm)
            {
                // Native values 1 to 4 and 6 to 7 have their own members. Value 5 and everything
                // else fall to Other.
                case 1: return Win32Dot11AuthAlgorithm.Open;
                case 2: return Win32Dot11AuthAlgorithm.Shared;
                case 3: return Win32Dot11AuthAlgorithm.Wpa;
                case 4: return Win32Dot11AuthAlgorithm.WpaPsk;
                case 6: return Win32Dot11AuthAlgorithm.Wpa2;
                case 7: return Win32Dot11AuthAlgorithm.Wpa2Psk;
                default: return Win32Dot11AuthAlgorithm.Other;
            }
        }

        private static Win32Dot11CipherAlgorithm ToCipherAlgorithm(uint algorithm)
        {
            switch (algorithm)
            {
                // Three native values (0x01, 0x05 and 0x101) all map to Wep. Unlisted values fall
                // to Other.
                case 0x00: return Win32Dot11CipherAlgorithm.None;
                case 0x01:
                case 0x05:
                case 0x101: return Win32Dot11CipherAlgorithm.Wep;
                case 0x02: return Win32Dot11CipherAlgorithm.Tkip;
                case 0x04: return Win32Dot11CipherAlgorithm.Aes;
                default: return Win32Dot11CipherAlgorithm.Other;
            }
        }

        /// <summary>
        /// Reads a DOT11_SSID (length, then up to 32 bytes) as text.
        /// </summary>
        private static string ReadSsid(IntPtr pointer, int offset)
        {
            // The length is clamped to the range 0 to 32. For example, a stored 40 reads 32 bytes
            // and a stored -1 reads none.
            int length = Math.Min(Marshal.ReadInt32(pointer, offset), DOT11_SSID_MAX_LENGTH);
            byte[] ssid = new byte[Math.Max(length, 0)];
            Marshal.Copy(pointer + offset + 4, ssid, 0, ssid.Length);
            // The bytes are decoded as UTF-8. Bytes that are not valid UTF-8 turn into replacement
            // characters.
            return System.Text.Encoding.UTF8.GetString(ssid);
        }

        private static Guid ReadGuid(IntPtr pointer, int offset)
        {
            byte[] guid = new byte[16];
            Marshal.Copy(pointer + offset, guid, 0, 16);
            // The 16 bytes are read in the order that Guid's byte-array constructor expects, which
            // is the in-memory layout of a native GUID.
            return new Guid(guid);
        }

        /// <summary>
        /// Walks a WLAN list (item count, index, items) and frees it.
        /// </summary>
        private static void ReadList(IntPtr list, int itemSize, Action<IntPtr> readItem)
        {
            try
            {
                int count = Marshal.ReadInt32(list, 0);
                for (int i = 0; i < count; i++)
                {
                    // Item i starts at 8 + i * itemSize. For a profile list, item 2 is at 8 + 2 *
                    // 516 = 1040.
                    readItem(list + ListHeaderSize + i * itemSize);
                }
            }
            finally
            {
                // The list is freed even when reading an item throws, so callers must not keep any
                // pointer into it.
                FreeMemory(list);
            }
        }

        private static void FreeMemory(IntPtr memory)
        {
            // Zero pointers are skipped, so a failed call that returned no buffer needs no special
            // handling.
            if (memory != IntPtr.Zero)
            {
                GetFunction<WlanFreeMemoryFunction>(NativeMethods.WlanapiEntry3)(memory);
            }
        }
        #endregion
    }
}
