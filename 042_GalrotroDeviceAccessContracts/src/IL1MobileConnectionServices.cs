using Galrotro.Data;

namespace Galrotro.DeviceAccess.Contracts
{
	/// <summary>
	/// L1MobileConnectionServices, reserved for Application and Service Layers.
	/// </summary>
  public interface IL1MobileConnectionServices
  {
    /// <summary>
    /// Mandated function for application layer to inform L1 of what function that should be performed
    /// </summary>
    /// <param name="operation">
    /// Type of operation
    /// </param>
    /// <param name="tickCount">
    /// a tickcount value used by the L1 to recognize multiple calls to the L1 from the application layer
    /// </param>
    void Signal (OpCode operation, long tickCount);

    /// <summary>
    /// Switches the IMSI.
    /// </summary>
    SwitchStatus SwitchImsi (ImsiType imsiType);

    /// <summary>
    /// Add WAN device selected and specified by type and subtype.
    /// </summary>
    void AddWanDeviceSelected (ConnectivityType ct, DeviceType dt);

    /// <summary>
    /// Selects a WAN connection.
    /// </summary>
    void SelectWan (int operatorID, ConnectionType connectionType);

    /// <summary>
    /// The isPin2 flag chooses PIN2 instead of PIN1; no result is returned, so the outcome must be
    /// learned elsewhere, such as SIM status events.
    /// </summary>
    void EnterPin (string pin, bool isPin2);
    /// <summary>
    /// The new PIN is passed together with the PUK because unblocking also sets a new PIN; isPuk2
    /// selects PUK2.
    /// </summary>
    void EnterPuk (string puk, string pin, bool isPuk2);
    /// <summary>
    /// Returns false when the change was not accepted.
    /// </summary>
    bool ChangePin (string oldPin, string newPin, bool isPin2);
    /// <summary>
    /// Turns the PIN request on or off; the current PIN is required to authorise the change.
    /// </summary>
    bool SetIsPinRequested (string pin, bool request);

    /// <summary>
    /// Statistics for mobile connection.
    /// </summary>
    ConnectionData ReadMobileConnectionData ();

		/// <summary>
		/// All output events, which can be used for debugging and for tracing the 
		/// progress.
 		/// </summary>
    EventData ReadEventData ();

  }
}
