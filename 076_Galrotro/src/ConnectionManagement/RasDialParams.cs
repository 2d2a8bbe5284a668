/*
 * Carries five string dial parameters and implements the IWin32Rasdialparams contract.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.ConnectionManagement
{
    class RasDialParams : IWin32Rasdialparams                                         
    {
        /// <summary>
        /// Internal setters mean only code in this assembly can assign these values, while any
        /// caller can read them.
        /// </summary>
        public string EntryName { get; internal set; }
        public string PhoneNumber { get; internal set; }
        public string UserName { get; internal set; }
        public string Password { get; internal set; }
        public string Domain { get; internal set; }
    }
}
