/*
 * Creates a single shared VMCAPI on first access and returns that same object afterwards.
 */
using Galrotro.Data;
using QUALALIA;

namespace RalnoRen
{
    public static class QUALALIAApi
    {
        private static VMCAPI instance;

        public static VMCAPI Instance
        {
            get
            {
                return instance ?? (instance = new VMCAPI());
            }
        }
    }
}
