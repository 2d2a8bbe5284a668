namespace INSTALLERCONTROLLib {
    /// <summary>
    /// Managed event view of the _IInstControlEvents source interface: adding or removing an
    /// InstallProgress handler on the COM object is routed to _IInstControlEvents_EventProvider,
    /// which connects a sink to the native connection point.
    /// </summary>
    [System.Runtime.InteropServices.ComEventInterface(typeof(INSTALLERCONTROLLib._IInstControlEvents), typeof(INSTALLERCONTROLLib._IInstControlEvents_EventProvider))]
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface _IInstControlEvents_Event {
        event INSTALLERCONTROLLib._IInstControlEvents_InstallProgressEventHandler InstallProgress;
    }
}
