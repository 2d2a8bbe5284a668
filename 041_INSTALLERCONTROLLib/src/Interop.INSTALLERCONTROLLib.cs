/*
 * Declares the managed COM interop surface for an installer control. IInstControl and the
 * creatable class InstControlClass send calls to the unmanaged object: their extern members have
 * no managed body, so the runtime dispatches them by interface identity and DispId. Events come
 * back through the IDispatch interface _IInstControlEvents. _IInstControlEvents_SinkHelper
 * implements that interface and hands each InstallProgress notification to a stored delegate,
 * whose signature matches the event method.
 */
namespace INSTALLERCONTROLLib {
    #region Helpers
    /// <summary>
    /// FHidden keeps the helper out of type library browsing. ClassInterfaceType.None means COM
    /// sees only the implemented event interface, with no generated class interface.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _IInstControlEvents_SinkHelper : INSTALLERCONTROLLib._IInstControlEvents {
        /// <summary>
        /// Receives forwarded events. While it is null, notifications are dropped.
        /// </summary>
        public INSTALLERCONTROLLib._IInstControlEvents_InstallProgressEventHandler m_InstallProgressDelegate;
        public int m_dwCookie;

        /// <summary>
        /// Passes the three arguments through unchanged. A multicast delegate runs every handler in
        /// order. Without a delegate the call returns with no effect.
        /// </summary>
        public void InstallProgress(string task_id, int dw1, int dw2) {
            if (m_InstallProgressDelegate != null) {
                m_InstallProgressDelegate(task_id, dw1, dw2);
                return;
            }
        }

        /// <summary>
        /// Internal, so only this assembly can create a sink. It starts with a zero cookie and no
        /// delegate.
        /// </summary>
        internal _IInstControlEvents_SinkHelper() {
            m_dwCookie = 0;
            m_InstallProgressDelegate = null;
        }
    }
    #endregion

    /// <summary>
    /// With ComImport the Guid serves as the interface ID. FDual allows calls both through the
    /// vtable and through IDispatch by DispId, so declaration order must match the COM vtable.
    /// Reordering members sends calls to the wrong slots.
    /// </summary>
    [System.Runtime.InteropServices.Guid("A436D81B-568D-49D8-BFDD-34AA0BC6DA1C")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FOleAutomation | System.Runtime.InteropServices.TypeLibTypeFlags.FDual)]
    [System.Runtime.InteropServices.ComImport]
    public interface IInstControl
    {
        /// <summary>
        /// DispIds 1, 4, 6 and 7 must match the type library exactly. The gaps are part of that
        /// contract. Strings cross as BSTRs.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int InstallControl([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string clsid, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string url, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string task_id);

        [System.Runtime.InteropServices.DispId(4)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Run();

        [System.Runtime.InteropServices.DispId(6)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int IsServiceInstalled();

        [System.Runtime.InteropServices.DispId(7)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        int IsPowerUser();
    }

    /// <summary>
    /// ComImport with this Guid makes constructing the class activate the COM object by that class
    /// ID. ComSourceInterfaces takes a null-separated list of event interfaces, here naming one.
    /// </summary>
    [System.Runtime.InteropServices.Guid("45B69029-F3AB-4204-92DE-D5140C3E8E74")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComSourceInterfaces("INSTALLERCONTROLLib._IInstControlEvents\0\0")]
    [System.Runtime.InteropServices.ComImport]
    public class InstControlClass : IInstControl, InstControl, _IInstControlEvents_Event {
        #region IInstControl Members

        /// <summary>
        /// These extern InternalCall members have no managed code. The runtime sends each call to
        /// the COM object.
        /// </summary>
        [System.Runtime.InteropServices.DispId(1)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int InstallControl([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string clsid, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string url, [System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string task_id);

        [System.Runtime.InteropServices.DispId(4)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void Run();

        [System.Runtime.InteropServices.DispId(6)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int IsServiceInstalled();

        [System.Runtime.InteropServices.DispId(7)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int IsPowerUser();
        #endregion

        /// <summary>
        /// The runtime also supplies the event's add and remove accessors.
        /// </summary>
        public virtual extern event INSTALLERCONTROLLib._IInstControlEvents_InstallProgressEventHandler InstallProgress;
    }

    /// <summary>
    /// Because the interface is IDispatch-only, events arrive by DispId through Invoke, so only the
    /// DispId binds InstallProgress.
    /// </summary>
    [System.Runtime.InteropServices.Guid("BA26F50E-CC49-4918-880B-1156A88079C5")]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.ComImport]
    public interface _IInstControlEvents {
        [System.Runtime.InteropServices.DispId(1)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void InstallProgress([System.Runtime.InteropServices.In] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string task_id, [System.Runtime.InteropServices.In] int dw1, [System.Runtime.InteropServices.In] int dw2);
    }

    /// <summary>
    /// ComVisible(false) keeps the delegate out of COM exports.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public delegate void _IInstControlEvents_InstallProgressEventHandler([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string task_id, int dw1, int dw2);
}
