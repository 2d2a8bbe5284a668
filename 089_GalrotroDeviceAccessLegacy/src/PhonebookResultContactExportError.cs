/*
 * Immutable holder for an export error text, set once by the constructor and read through the
 * contract interface.
 */
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Legacy
{
  internal class PhonebookResultContactExportError : IL1PhonebookResultContactExportError
  {
    public string Description { get; private set; }

    internal PhonebookResultContactExportError(string description)
    {
      Description = description;
    }
  }
}
