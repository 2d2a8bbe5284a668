namespace INSTALLERCONTROLLib {
    /// <summary>
    /// Coclass interface of InstControlClass: it carries the default interface's IID, so
    /// <c>new InstControl()</c> creates the COM object through CoClass and the result offers both
    /// the IInstControl calls and the InstallProgress event.
    /// </summary>
    [System.Runtime.InteropServices.Guid("A436D81B-568D-49D8-BFDD-34AA0BC6DA1C")]
    [System.Runtime.InteropServices.CoClass(typeof(INSTALLERCONTROLLib.InstControlClass))]
    [System.Runtime.InteropServices.ComImport]
    public interface InstControl : INSTALLERCONTROLLib.IInstControl, INSTALLERCONTROLLib._IInstControlEvents_Event {
    }
}
