/*
 * Wraps the Windows network configuration COM object. Open creates it, takes the write lock if
 * asked to, and initializes it. Callers must hand it back through Release with the same writeLock
 * value. FindBindingPath walks a component's binding paths and each path's interfaces to find the
 * path whose lower component is a given adapter. The interfaces are declared with PreserveSig, so
 * every call returns an HRESULT for the caller to check.
 */
using System;
using System.Runtime.InteropServices;

namespace Galrotro.Base.CppInternals
{
    /// <summary>
    /// The network configuration objects of netcfgx (INetCfg and the binding interfaces), as far
    /// as NetcfgxDll and Win32NetCfgBinding use them. Every method keeps its HRESULT, because
    /// S_FALSE (1) carries meaning here, for example a disabled binding path.
    /// </summary>
    internal static class NetCfgImports
    {
        public const int S_OK = 0;
        public const int S_FALSE = 1;
        /// <summary>
        /// Flag for EnumBindingPaths that lists the paths running below the component, toward the
        /// adapters.
        /// </summary>
        public const uint EBP_BELOW = 0x00000002;
        /// <summary>
        /// Component ids of the IPv4 and IPv6 TCP/IP protocols, in the form FindComponent expects.
        /// </summary>
        public const string MsTcpip = "ms_tcpip";
        public const string MsTcpip6 = "ms_tcpip6";

        /// <summary>
        /// Class id that Open passes to Type.GetTypeFromCLSID to create the configuration object.
        /// </summary>
        private static readonly Guid CLSID_CNetCfg = new Guid("5B035261-40F9-11D1-AAEC-00805FC1270E");

        /// <summary>
        /// Creates and initializes the configuration object; with writeLock set it first takes the
        /// system-wide write lock, which Release gives back. Throws COMException when a step fails.
        /// </summary>
        public static INetCfg Open(bool writeLock, string clientDescription)
        {
            // Mono: COM activation ends the process on x86-64 (see README): the class counts as not registered.
            if (Type.GetType("Mono.Runtime") != null)
            {
                throw new COMException("Class not registered", -2147221164);
            }
            // Activation throws if the object cannot be created. No lock is held at that point.
            INetCfg netCfg = (INetCfg)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID_CNetCfg));
            if (writeLock)
            {
                IntPtr lockedBy;
                // Waits up to 5000 ms for the lock. clientDescription is what other clients are
                // shown while this process holds it.
                int hr = ((INetCfgLock)netCfg).AcquireWriteLock(5000, clientDescription, out lockedBy);
                // lockedBy receives a task-memory string that names the current lock holder. It is
                // freed whether or not the lock was won, and it is never read.
                if (lockedBy != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(lockedBy);
                }
                // Any result other than S_OK, S_FALSE included, releases the object and throws. A
                // caller that asks for the lock therefore never receives an unlocked object.
                if (hr != S_OK)
                {
                    Marshal.ReleaseComObject(netCfg);
                    // S_FALSE means another client holds the lock.
                    throw new COMException("INetCfgLock.AcquireWriteLock", hr);
                }
            }

            // Initialize runs only once the lock is held. If it fails, the lock is given back and
            // the object released before the throw, so a failed Open leaves nothing held.
            int hrInit = netCfg.Initialize(IntPtr.Zero);
            if (hrInit != S_OK)
            {
                if (writeLock)
                {
                    ((INetCfgLock)netCfg).ReleaseWriteLock();
                }
                Marshal.ReleaseComObject(netCfg);
                throw new COMException("INetCfg.Initialize", hrInit);
            }

            return netCfg;
        }

        /// <summary>
        /// Undoes Open in reverse order: uninitialize, then give back the lock, then drop the COM
        /// reference. writeLock must be the value that was passed to Open.
        /// </summary>
        public static void Release(INetCfg netCfg, bool writeLock)
        {
            // The HRESULTs of Uninitialize and ReleaseWriteLock are not checked.
            netCfg.Uninitialize();
            if (writeLock)
            {
                ((INetCfgLock)netCfg).ReleaseWriteLock();
            }
            Marshal.ReleaseComObject(netCfg);
        }

        /// <summary>
        /// Returns the binding path that leads from the component down to the adapter with the
        /// given instance Guid, or null when there is none.
        /// </summary>
        public static INetCfgBindingPath FindBindingPath(INetCfg netCfg, string componentId, Guid adapterInstanceGuid, out INetCfgComponentBindings bindings)
        {
            // bindings stays null when the component is not found. Once the component is found,
            // bindings is set even if no path is returned.
            bindings = null;
            INetCfgComponent component;
            if (netCfg.FindComponent(componentId, out component) != S_OK || component == null)
            {
                return null;
            }
            // The component object itself implements INetCfgComponentBindings, so this cast is a
            // COM QueryInterface on the same object.
            bindings = (INetCfgComponentBindings)component;

            IEnumNetCfgBindingPath enumPaths;
            if (bindings.EnumBindingPaths(EBP_BELOW, out enumPaths) != S_OK || enumPaths == null)
            {
                return null;
            }

            INetCfgBindingPath path;
            uint fetched;
            // Asks for one path at a time. The loop ends when Next no longer returns S_OK or
            // fetches nothing.
            while (enumPaths.Next(1, out path, out fetched) == S_OK && fetched == 1)
            {
                IEnumNetCfgBindingInterface enumInterfaces;
                if (path.EnumBindingInterfaces(out enumInterfaces) != S_OK || enumInterfaces == null)
                {
                    continue;
                }

                INetCfgBindingInterface bindingInterface;
                uint fetchedInterface;
                while (enumInterfaces.Next(1, out bindingInterface, out fetchedInterface) == S_OK && fetchedInterface == 1)
                {
                    INetCfgComponent lower;
                    Guid instanceGuid;
                    // The checks run left to right, so GetInstanceGuid is called only on a lower
                    // component that was actually returned. For ms_tcpip bound directly to adapter
                    // X, the path has one interface whose lower component is X, and that path is
                    // returned.
                    if (bindingInterface.GetLowerComponent(out lower) == S_OK && lower != null &&
                        lower.GetInstanceGuid(out instanceGuid) == S_OK && instanceGuid == adapterInstanceGuid)
                    {
                        // The first matching path wins, and later paths are not examined.
                        return path;
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Each method maps to a vtable slot after IUnknown, so order and count must match the native
    /// interface, including methods this code never calls. PreserveSig returns the raw HRESULT
    /// instead of turning failures into exceptions.
    /// </summary>
    [ComImport, Guid("C0E8AE93-306E-11D1-AACF-00805FC1270E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface INetCfg
    {
        [PreserveSig] int Initialize(IntPtr pvReserved);
        [PreserveSig] int Uninitialize();
        [PreserveSig] int Apply();
        [PreserveSig] int Cancel();
        /// <summary>
        /// Out values that are not used here are declared as IntPtr, which keeps their vtable slots
        /// without marshalling them.
        /// </summary>
        [PreserveSig] int EnumComponents(ref Guid pguidClass, out IntPtr ppenumComponent);
        [PreserveSig] int FindComponent([MarshalAs(UnmanagedType.LPWStr)] string pszwInfId, out INetCfgComponent pComponent);
        [PreserveSig] int QueryNetCfgClass(ref Guid pguidClass, ref Guid riid, out IntPtr ppvObject);
    }

    [ComImport, Guid("C0E8AE9F-306E-11D1-AACF-00805FC1270E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface INetCfgLock
    {
        /// <summary>
        /// ppszwClientDescription receives a task-memory string that the caller must free, as Open
        /// does.
        /// </summary>
        [PreserveSig] int AcquireWriteLock(uint cmsTimeout, [MarshalAs(UnmanagedType.LPWStr)] string pszwClientDescription, out IntPtr ppszwClientDescription);
        [PreserveSig] int ReleaseWriteLock();
        [PreserveSig] int IsWriteLocked(out IntPtr ppszwClientDescription);
    }

    [ComImport, Guid("C0E8AE99-306E-11D1-AACF-00805FC1270E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface INetCfgComponent
    {
        [PreserveSig] int GetDisplayName(out IntPtr ppszwDisplayName);
        [PreserveSig] int SetDisplayName([MarshalAs(UnmanagedType.LPWStr)] string pszwDisplayName);
        [PreserveSig] int GetHelpText(out IntPtr pszwHelpText);
        [PreserveSig] int GetId(out IntPtr ppszwId);
        [PreserveSig] int GetCharacteristics(out uint pdwCharacteristics);
        [PreserveSig] int GetInstanceGuid(out Guid pGuid);
        [PreserveSig] int GetPnpDevNodeId(out IntPtr ppszwDevNodeId);
        [PreserveSig] int GetClassGuid(out Guid pGuid);
        [PreserveSig] int GetBindName(out IntPtr ppszwBindName);
        [PreserveSig] int GetDeviceStatus(out uint pulStatus);
        [PreserveSig] int OpenParamKey(out IntPtr phkey);
        [PreserveSig] int RaisePropertyUi(IntPtr hwndParent, uint dwFlags, IntPtr punkContext);
    }

    [ComImport, Guid("C0E8AE9E-306E-11D1-AACF-00805FC1270E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface INetCfgComponentBindings
    {
        [PreserveSig] int BindTo(INetCfgComponent pnccItem);
        [PreserveSig] int UnbindFrom(INetCfgComponent pnccItem);
        [PreserveSig] int SupportsBindingInterface(uint dwFlags, [MarshalAs(UnmanagedType.LPWStr)] string pszwInterfaceName);
        [PreserveSig] int IsBoundTo(INetCfgComponent pnccItem);
        [PreserveSig] int IsBindableTo(INetCfgComponent pnccItem);
        [PreserveSig] int EnumBindingPaths(uint dwFlags, out IEnumNetCfgBindingPath ppIEnum);
        [PreserveSig] int MoveBefore(INetCfgBindingPath pncbItemSrc, INetCfgBindingPath pncbItemDest);
        [PreserveSig] int MoveAfter(INetCfgBindingPath pncbItemSrc, INetCfgBindingPath pncbItemDest);
    }

    [ComImport, Guid("C0E8AE91-306E-11D1-AACF-00805FC1270E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IEnumNetCfgBindingPath
    {
        /// <summary>
        /// With celt 1, Next returns S_OK when one item came back and S_FALSE when the end has been
        /// reached.
        /// </summary>
        [PreserveSig] int Next(uint celt, out INetCfgBindingPath rgelt, out uint pceltFetched);
        [PreserveSig] int Skip(uint celt);
        [PreserveSig] int Reset();
        [PreserveSig] int Clone(out IEnumNetCfgBindingPath ppenum);
    }

    [ComImport, Guid("C0E8AE96-306E-11D1-AACF-00805FC1270E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface INetCfgBindingPath
    {
        [PreserveSig] int IsSamePathAs(INetCfgBindingPath pPath);
        [PreserveSig] int IsSubPathOf(INetCfgBindingPath pPath);
        [PreserveSig] int IsEnabled();
        /// <summary>
        /// fEnable is an int because the native parameter is a BOOL.
        /// </summary>
        [PreserveSig] int Enable(int fEnable);
        [PreserveSig] int GetPathToken(out IntPtr ppszwPathToken);
        [PreserveSig] int GetOwner(out INetCfgComponent ppComponent);
        [PreserveSig] int GetDepth(out uint pcInterfaces);
        [PreserveSig] int EnumBindingInterfaces(out IEnumNetCfgBindingInterface ppenumInterface);
    }

    [ComImport, Guid("C0E8AE90-306E-11D1-AACF-00805FC1270E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IEnumNetCfgBindingInterface
    {
        [PreserveSig] int Next(uint celt, out INetCfgBindingInterface rgelt, out uint pceltFetched);
        [PreserveSig] int Skip(uint celt);
        [PreserveSig] int Reset();
        [PreserveSig] int Clone(out IEnumNetCfgBindingInterface ppenum);
    }

    [ComImport, Guid("C0E8AE94-306E-11D1-AACF-00805FC1270E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface INetCfgBindingInterface
    {
        [PreserveSig] int GetName(out IntPtr ppszwInterfaceName);
        [PreserveSig] int GetUpperComponent(out INetCfgComponent ppnccItem);
        /// <summary>
        /// FindBindingPath compares the instance Guid of this lower component with the adapter
        /// Guid.
        /// </summary>
        [PreserveSig] int GetLowerComponent(out INetCfgComponent ppnccItem);
    }
}
