using System.Runtime.InteropServices;

namespace Galrotro.Base.Win32
{
    /// <summary>
    /// CLI Creator.
    /// </summary>
	public partial class AutoPlayCanceller : System.IDisposable
    {
        protected uint m_dwRot;


        /// <summary>
        /// CLI constructor.
        /// </summary>
        public unsafe AutoPlayCanceller()
        {
            // ignore HRESULT in case of COM already activated.
            this.m_dwRot = 0;
            // The returned HRESULT is ignored, so construction succeeds even when COM is already
            // initialized on this thread with another model.
            Galrotro.Base.CppInternals.Imports.CoInitializeEx(null, 0);
        }


        /// <summary>
        /// CLI Disposing method.
        /// </summary>      
	    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	    {
		    // Only an explicit Dispose call tears down; there is no finalizer here, so a dropped
		    // instance never calls Destroy.
		    if (disposing)
		    {
                Destroy();
		    }
	    }

        /// <summary>
        /// CLI Disposing method.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Suppresses finalization in case a derived class adds a finalizer.
            System.GC.SuppressFinalize(this);
        }
    }
}
