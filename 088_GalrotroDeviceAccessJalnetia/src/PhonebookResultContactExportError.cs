/*
 * Result object for a failed contact export that carries only the description passed in. It
 * implements both result interfaces, so it can be returned wherever an IL1PhonebookResult is
 * expected.
 */
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class PhonebookResultContactExportError : IL1PhonebookResultContactExportError, IL1PhonebookResult
    {
        internal PhonebookResultContactExportError(string description)
        {
            this.Description = description;
        }

        public string Description
        {
            get;
            private set;
        }

        /// <summary>
        /// An export error is never a success.
        /// </summary>
        public bool Success
        {
            get { return false; }
        }
    }
}
