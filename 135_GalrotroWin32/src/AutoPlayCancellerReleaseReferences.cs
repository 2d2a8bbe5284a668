using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Galrotro.Base.Win32;

namespace Galrotro.Win32
{
    /// <summary>
    /// The tear-down half of AutoPlayCanceller.
    /// </summary>
    public partial class AutoPlayCanceller
    {
        /// <summary>
        /// Revokes the entry that m_dwRot holds in the running object table, if any, and clears it.
        /// </summary>
        protected virtual void ReleaseReferences()
        {
            if (m_dwRot == 0)
            {
                return;
            }

            try
            {
                IRunningObjectTable runningObjectTable;
                if (Galrotro.Base.CppInternals.Imports.GetRunningObjectTable(0, out runningObjectTable) == 0)
                {
                    runningObjectTable.Revoke((int)m_dwRot);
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

            m_dwRot = 0;
        }
    }
}
