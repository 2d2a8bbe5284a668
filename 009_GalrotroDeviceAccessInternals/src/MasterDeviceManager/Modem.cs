using System;
using System.Diagnostics;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Internals.MasterDeviceManager
{
  /// <summary>
  /// Class to store all modem-specific information.
  /// </summary>
  internal class Modem : ComPort, IL1Modem
  {
    /// <summary>
    /// The permanent GUID length.
    /// </summary>
    private const int PermanentGuidLength = 16;

    /// <summary>
    /// Gets or sets the permanent GUID.
    /// </summary>
    /// <value>The permanent GUID.</value>
    public Guid PermanentGuid { get; internal set; }

    /// <summary>
    /// Creates the modem.
    /// </summary>
    /// <param name="instanceId">The instance ID.</param>
    /// <returns>Created modem or null.</returns>
    internal static Modem CreateModem(string instanceId)
    {
      // Any failure while reading the device or its registry values is logged and turned into
      // null, so callers only ever get a modem or null.
      try
      {
        // store COM port information stored in base object
        ComPort comPort = CreateComPort(instanceId);
        if (comPort == null)
        {
          return null;
        }

        // gather modem specific information
        byte[] permanetGuidBinary = comPort.DeviceParametersKey.GetValue("PermanentGuid") as byte[];
        // The Guid byte-array constructor throws unless given exactly 16 bytes; checking first
        // turns a missing or malformed registry value into a logged warning and null.
        if ((permanetGuidBinary == null) || (permanetGuidBinary.Length != PermanentGuidLength))
        {
          DeviceInterface.LogMessage(TraceLevel.Warning, "device instance ID ({0}) points to wrong permanent GUID", instanceId);
          return null;
        }
        // The raw 16 bytes are used as they are, so the value matches the registry contents.
        Guid permanentGuid = new Guid(permanetGuidBinary);
        DeviceInterface.LogMessage(TraceLevel.Info, "Modem=[PermanentGuid={0}]", permanentGuid.ToString());

        // everything was fine
        Modem modem = new Modem(comPort, permanentGuid);
        return modem;
      }
      catch (Exception exc)
      {
        DeviceInterface.LogException(exc);
        return null;
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Modem" /> class as a copy of another modem.
    /// </summary>
    /// <param name="modem">The modem.</param>
    protected Modem(Modem modem)
      : this(modem, modem.PermanentGuid)
    {
      // nothing to do
    }

    /// <summary>
    /// Prevents a default instance of the <see cref="Modem"/> class from being created.
    /// </summary>
    private Modem(ComPort comPort, Guid permanentGuid)
      : base(comPort)
    {
      PermanentGuid = permanentGuid;
    }  // constructor
  }  // class Modem
}  // namespace Galrotro.DeviceAccess.Internals.MasterDeviceManager
