/*
 * An internal class implementing IL1PhonebookResultNonAsciiError, with no fields and no logic of
 * its own.
 */
using Galrotro.DevicePhonebookUpdater_COMAPIWrapper;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Legacy
{
    internal class PhonebookResultNonAsciiError :
        IL1PhonebookResultNonAsciiError
    {
        /// <summary>
        /// The constructor sets nothing, so instances need no arguments or setup.
        /// </summary>
        public PhonebookResultNonAsciiError() 
        {

        }
    }
}
