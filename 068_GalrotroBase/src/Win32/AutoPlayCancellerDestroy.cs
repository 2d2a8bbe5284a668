using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Galrotro.Base.Win32
{
    /// <summary>
    /// The tear-down half of AutoPlayCanceller (its constructor and Dispose are in 070).
    /// </summary>
    public partial class AutoPlayCanceller
    {
        /// <summary>
        /// Revokes the entry that m_dwRot holds in the running object table, if any, and clears it.
        /// </summary>
        protected virtual void Destroy()
        {
            if (this.m_dwRot == 0)
            {
                return;
            }

            try
            {
                IRunningObjectTable runningObjectTable;
                if (Galrotro.Base.CppInternals.Imports.GetRunningObjectTable(0, out runningObjectTable) == 0)
                {
                    runningObjectTable.Revoke((int)this.m_dwRot);
                    Marshal.ReleaseComObject(runningObjectTable);
                }
                else
                {
                    Win32Common.LogError("AutoPlayCanceller: GetRunningObjectTable fails");
                }
            }
            catch (System.Exception e)
            {
                Win32Common.LogError(e.ToString());
            }

            this.m_dwRot = 0;
        }
    }
}

namespace Galrotro.Base.CppInternals
{
    internal static unsafe partial class Imports
    {
        [DllImport("ole32.dll")]
        public static extern int CoInitializeEx(void* pvReserved, uint dwCoInit);

        [DllImport("ole32.dll")]
        public static extern int GetRunningObjectTable(uint reserved, out IRunningObjectTable pprot);
    }
}
