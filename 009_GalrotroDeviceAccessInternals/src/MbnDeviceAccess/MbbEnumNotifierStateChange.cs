namespace Galrotro.DeviceAccess.Internals.MbnDeviceAccess
{
   using System;

   /// <summary>
   /// What changed on the MBB device between two polls of <see cref="MbbNotifierState"/>; one bit per
   /// observed object, so several changes of one poll combine. <see cref="MbbNotifier"/> adds
   /// <see cref="ConnectedErrorOccured"/> when a connect error is pending.
   /// </summary>
   [Flags]
   internal enum MbbEnumNotifierStateChange
   {
      /// <summary>
      /// No change.
      /// </summary>
      None = 0,

      /// <summary>
      /// No change (the value a poll starts from).
      /// </summary>
      NoChange = None,

      /// <summary>
      /// The device state changed.
      /// </summary>
      DeviceChange = 0x0001,

      /// <summary>
      /// The home provider state changed.
      /// </summary>
      ProviderChange = 0x0002,

      /// <summary>
      /// The hardware radio state changed.
      /// </summary>
      HardwareRadioChange = 0x0004,

      /// <summary>
      /// The software radio state changed.
      /// </summary>
      SoftwareRadioChange = 0x0008,

      /// <summary>
      /// The registration changed.
      /// </summary>
      RegisterChange = 0x0010,

      /// <summary>
      /// The connection state changed.
      /// </summary>
      ConnectionChange = 0x0020,

      /// <summary>
      /// The voice call state changed.
      /// </summary>
      VoiceCallChange = 0x0040,

      /// <summary>
      /// The PIN state changed.
      /// </summary>
      PinChange = 0x0080,

      /// <summary>
      /// The signal strength changed.
      /// </summary>
      SignalChange = 0x0100,

      /// <summary>
      /// The combined MBN error changed.
      /// </summary>
      ErrorChange = 0x0200,

      /// <summary>
      /// A connect error occurred since the last change round.
      /// </summary>
      ConnectedErrorOccured = 0x0400
   }
}
