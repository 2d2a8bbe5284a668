namespace Galrotro.DeviceAccess.Internals.MbnDeviceAccess
{
   using System;
   using System.Diagnostics;
   using System.Text;
   using Galrotro.LogEngine;
   using Galrotro.MbbManagement;

   /// <summary>
   /// Represents the mbb state, and defines if states are changed
   /// </summary>
   internal class MbbNotifierState
   {
      private static readonly Logger logger;
      /// <summary>
      /// The lock is static, so every instance shares it and a reset on one device waits for a poll
      /// on another.
      /// </summary>
      private static readonly object locker;
      private IMbbDevice mbbDevice;
      private MbbDeviceState deviceState;
      private MbbProviderState providerState;
      private MbbRadioState hardwareRadioState;
      private MbbRadioState softwareRadioState;
      private MbbRegisterState registerState;
      private MbbConnectionState connectionState;
      private MbbVoiceCallState voiceCallState;
      private MbbPinState pinState;
      private int signalStrength;
      private MbnError mbnError;
      private MbbRegistration registration;
      private MbbEnumNotifierStateChange stateChange;

      /// <summary>
      /// Initializes static members of the <see cref="MbbNotifierState"/> class.
      /// </summary>
      static MbbNotifierState()
      {
         locker = new object();
         logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Mobile, "MBN Nrt");
      }

      /// <summary>
      /// Prevents a default instance of the <see cref="MbbNotifierState"/> class from being created.
      /// </summary>
      private MbbNotifierState()
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="MbbNotifierState"/> class.
      /// </summary>
      /// <param name="mbbDevice">The mbb device.</param>
      internal MbbNotifierState(IMbbDevice mbbDevice)
      {
         // Going through the property resets all cached states, so a new device always starts from
         // the defaults.
         this.MbbDevice = mbbDevice;
      }

      /// <summary>
      /// Gets or sets the MBB device.
      /// </summary>
      /// <value>The MBB device.</value>
      public IMbbDevice MbbDevice
      {
         get
         {
            return this.mbbDevice;
         }

         set
         {
            // A null device is only logged; it is still stored, and later polls then return
            // without touching any state.
            if (value == null)
            {
               logger.Log(TraceLevel.Error, "MbbNotifierState: mbbDevice = null");
            }

            this.mbbDevice = value;
            // Every assignment, even the same device again, clears the cache and forces
            // DeviceChange on the next read.
            this.ResetState();
         }
      }

      /// <summary>
      /// Gets the mbb state change.
      /// </summary>
      /// <value>The state change.</value>
      public MbbEnumNotifierStateChange StateChange
      {
         get
         {
            // Reading this property is not side-effect free: each read polls the device,
            // overwrites the cached states and resets the flags.
            this.Check4Change();
            logger.Log(TraceLevel.Verbose, "MbbNotifierState: " + this.ToString());
            return this.stateChange;
         }
      }

      /// <summary>
      /// Indicate that error had been consumed 
      /// </summary>
      internal void SetNoError()
      {
         // Only the ErrorChange bit is cleared, and the cached error stays, so the same error is
         // not reported again until it changes.
         this.stateChange &= ~MbbEnumNotifierStateChange.ErrorChange;
      }

      /// <summary>
      /// Gets the state of the device.
      /// </summary>
      /// <value>The state of the device.</value>
      public MbbDeviceState DeviceState
      {
         get
         {
            return this.deviceState;
         }
      }

      /// <summary>
      /// Gets the state of the provider.
      /// </summary>
      /// <value>The state of the provider.</value>
      public MbbProviderState ProviderState
      {
         get
         {
            return this.providerState;
         }
      }

      /// <summary>
      /// Gets the state of the hardware radio.
      /// </summary>
      /// <value>The state of the hardware radio.</value>
      public MbbRadioState HardwareRadioState
      {
         get
         {
            return this.hardwareRadioState;
         }
      }

      /// <summary>
      /// Gets the state of the software radio.
      /// </summary>
      /// <value>The state of the software radio.</value>
      public MbbRadioState SoftwareRadioState
      {
         get
         {
            return this.softwareRadioState;
         }
      }

      /// <summary>
      /// Gets the state of the register.
      /// </summary>
      /// <value>The state of the register.</value>
      public MbbRegisterState RegisterState
      {
         get
         {
            return this.registerState;
         }
      }

      /// <summary>
      /// Gets the state of the connection.
      /// </summary>
      /// <value>The state of the connection.</value>
      public MbbConnectionState ConnectionState
      {
         get
         {
            return this.connectionState;
         }
      }

      /// <summary>
      /// Gets the state of the voice call.
      /// </summary>
      /// <value>The state of the voice call.</value>
      public MbbVoiceCallState VoiceCallState
      {
         get
         {
            return this.voiceCallState;
         }
      }

      /// <summary>
      /// Gets the state of the PIN.
      /// </summary>
      /// <value>The state of the PIN.</value>
      public MbbPinState PINState
      {
         get
         {
            return this.pinState;
         }
      }

      /// <summary>
      /// Gets the signal strength.
      /// </summary>
      /// <value>The signal strength.</value>
      public int SignalStrength
      {
         get
         {
            return this.signalStrength;
         }
      }

      /// <summary>
      /// Gets the MBN error.
      /// </summary>
      /// <value>The MBN error.</value>
      public MbnError MbnError
      {
         get
         {
            return this.mbnError;
         }
      }

      /// <summary>
      /// Resets the state.
      /// </summary>
      private void ResetState()
      {
         lock (locker)
         {
            this.deviceState = MbbDeviceState.Off;
            this.providerState = MbbProviderState.Off;
            this.hardwareRadioState = MbbRadioState.Off;
            this.softwareRadioState = MbbRadioState.Off;
            this.registerState = MbbRegisterState.Unknown;
            this.connectionState = MbbConnectionState.Unknown;
            this.voiceCallState = MbbVoiceCallState.None;
            this.pinState = MbbPinState.PinStateUnknown;
            this.signalStrength = 0;
            this.mbnError = MbnError.E_MBN_OK;
            this.registration = null;
            // After a reset the pending change is DeviceChange, but the first read of StateChange
            // overwrites it with NoChange before polling.
            this.stateChange = MbbEnumNotifierStateChange.DeviceChange;
            logger.Log(TraceLevel.Verbose, "MbbNotifierState: ResetState()");
         }
      }

      /// <summary>
      /// Checks for change and update!.
      /// </summary>
      private void Check4Change()
      {
         // With no device the flags from the last poll, or from the reset, are returned unchanged.
         if (this.mbbDevice == null)
         {
            return;
         }

         MbnError error = MbnError.E_MBN_OK;
         lock (locker)
         {
            // Flags describe only this poll; a change seen and not read before the next poll is
            // lost.
            this.stateChange = MbbEnumNotifierStateChange.NoChange;
            // The order of these calls sets error priority: the first object reporting an error
            // wins, so provider beats radio, registration and connection.
            this.Check4ChangeAndUpdate(this.mbbDevice);
            this.Check4ChangeAndUpdate(this.mbbDevice.HomeProvider, ref error);
            this.Check4ChangeAndUpdate(this.mbbDevice.Radio, ref error);
            this.Check4ChangeAndUpdate(this.mbbDevice.Registration, ref error);
            this.Check4ChangeAndUpdate(this.mbbDevice.Connection, ref error);
            this.Check4ChangeAndUpdate(this.mbbDevice.PinInfo);
            this.Check4ChangeAndUpdate(this.mbbDevice.Signal);
            // The combined error is compared last, so a return to MbnSuccess is also reported as
            // an ErrorChange.
            this.Check4ChangeAndUpdate(error);
         }
      }

      /// <summary>
      /// Checks the and update changes in the mbb error.
      /// </summary>
      /// <param name="mbbObj">The MBB OBJ.</param>
      /// <param name="error">The error.</param>
      private void Check4ErrorChange(IMbbObject mbbObj, ref MbnError error)
      {
         // Keeps the first error found; later objects cannot overwrite it.
         if ((error == MbnError.E_MBN_OK) && (mbbObj.Error != MbnError.E_MBN_OK))
         {
            error = mbbObj.Error;
         }
      }

      /// <summary>
      /// Updates mbb error changes.
      /// </summary>
      /// <param name="error">the error</param>
      private void Check4ChangeAndUpdate(MbnError error)
      {
         if (this.mbnError != error)
         {
            this.stateChange |= MbbEnumNotifierStateChange.ErrorChange;
            this.mbnError = error;
         }
      }

      /// <summary>
      /// Updates mbb device changes.
      /// </summary>
      /// <param name="device">the mbb device</param>
      private void Check4ChangeAndUpdate(IMbbDevice device)
      {
         // A null object leaves its cached state as it was rather than resetting it.
         if (device == null)
         {
            return;
         }

         if (this.deviceState == device.State)
         {
            return;
         }

         this.stateChange |= MbbEnumNotifierStateChange.DeviceChange;
         this.deviceState = device.State;
      }

      /// <summary>
      /// Checks the and update changes in the mbb provider.
      /// </summary>
      /// <param name="provider">The mbb provider.</param>
      /// <param name="error">The SDK error.</param>
      private void Check4ChangeAndUpdate(IMbbProvider provider, ref MbnError error)
      {
         if (provider == null)
         {
            return;
         }

         if (this.providerState != provider.State)
         {
            this.stateChange |= MbbEnumNotifierStateChange.ProviderChange;
            this.providerState = provider.State;
         }

         this.Check4ErrorChange(provider, ref error);
      }

      /// <summary>
      /// Checks the and update changes in the mbb radio.
      /// </summary>
      /// <param name="radio">The mbb radio.</param>
      /// <param name="error">The SDK error.</param>
      private void Check4ChangeAndUpdate(IMbbRadio radio, ref MbnError error)
      {
         if (radio == null)
         {
            return;
         }

         if (this.hardwareRadioState != radio.HardwareRadioState)
         {
            this.stateChange |= MbbEnumNotifierStateChange.HardwareRadioChange;
            this.hardwareRadioState = radio.HardwareRadioState;
         }

         if (this.softwareRadioState != radio.SoftwareRadioState)
         {
            this.stateChange |= MbbEnumNotifierStateChange.SoftwareRadioChange;
            this.softwareRadioState = radio.SoftwareRadioState;
         }

         this.Check4ErrorChange(radio, ref error);
      }

      /// <summary>
      /// Checks the and update changes in the mbb registration.
      /// </summary>
      /// <param name="registration">The mbb registration.</param>
      /// <param name="error">The SDK error.</param>
      private void Check4ChangeAndUpdate(IMbbRegistration registration, ref MbnError error)
      {
         if (registration == null)
         {
            return;
         }

         // Only the concrete MbbRegistration type can be compared and copied; other
         // implementations are ignored.
         MbbRegistration reg = registration as MbbRegistration;
         if (reg == null)
         {
            return;
         }

         this.Check4ErrorChange(registration, ref error);

         // With no stored copy, the first registration seen is always reported as a change.
         if (this.registration != null)
         {
            // Enforce MBB assurance for change on registration state via match on this object vs. registration
            if (this.registration.IsEqual(reg))
            {
               return;
            }
         }

         // Update Register state and clone registration
         this.stateChange |= MbbEnumNotifierStateChange.RegisterChange;
         this.registerState = reg.RegisterState;
         // A copy is stored so later polls compare against a snapshot and not the live object.
         this.registration = new MbbRegistration(reg);
      }

      /// <summary>
      /// Checks the and update changes in the mbb Connection.
      /// </summary>
      /// <param name="connection">The mbb Connection.</param>
      /// <param name="error">The SDK error.</param>
      private void Check4ChangeAndUpdate(IMbbConnection connection, ref MbnError error)
      {
         if (connection == null)
         {
            return;
         }

         if (this.connectionState != connection.State)
         {
            this.stateChange |= MbbEnumNotifierStateChange.ConnectionChange;
            this.connectionState = connection.State;
         }

         if (this.voiceCallState != connection.VoiceCallState)
         {
            this.stateChange |= MbbEnumNotifierStateChange.VoiceCallChange;
            this.voiceCallState = connection.VoiceCallState;
         }

         this.Check4ErrorChange(connection, ref error);
      }

      /// <summary>
      /// Checks the and update changes in the mbb PIN info.
      /// </summary>
      /// <param name="pinInfo">The mbb PIN info.</param>
      private void Check4ChangeAndUpdate(IMbbPinInfo pinInfo)
      {
         if (pinInfo == null)
         {
            return;
         }

         if (this.pinState != pinInfo.PinState)
         {
            this.stateChange |= MbbEnumNotifierStateChange.PinChange;
            this.pinState = pinInfo.PinState;
         }
      }

      /// <summary>
      /// Checks the and update changes in the mbb Signal.
      /// </summary>
      /// <param name="signal">The mbb Signal.</param>
      private void Check4ChangeAndUpdate(IMbbSignal signal)
      {
         if (signal == null)
         {
            return;
         }

         // The strength is read twice; if it moves between the two reads, the stored value may
         // differ from the one compared.
         if (this.signalStrength != signal.GetSignalStrength())
         {
            this.stateChange |= MbbEnumNotifierStateChange.SignalChange;
            this.signalStrength = signal.GetSignalStrength();
         }
      }

      /// <summary>
      /// Returns a <see cref="System.String"/> that represents this instance.
      /// </summary>
      /// <returns>
      /// A <see cref="System.String"/> that represents this instance.
      /// </returns>
      public override string ToString()
      {
         StringBuilder sb = new StringBuilder();
         sb.Append(string.Format("deviceState: {0,-14}", this.deviceState));
         sb.Append(string.Format(" | connectionState: {0,-12}", this.connectionState));
         sb.Append(string.Format(" | pinState: {0,-7}", this.pinState));
         sb.Append(string.Format(" | providerState: {0,-10}", this.providerState));
         sb.Append(string.Format(" | hardwareRadioState: {0,-9}", this.hardwareRadioState));
         sb.Append(string.Format(" | softwareRadioState: {0,-9}", this.softwareRadioState));
         sb.Append(string.Format(" | registerState: {0,-12}", this.registerState));
         sb.Append(string.Format(" | voiceCallState: {0,-10}", this.voiceCallState));
         sb.Append(string.Format(" | signalStrength: {0,-2}", this.signalStrength));
         sb.Append(string.Format(" | mbnError: {0,-32}", this.mbnError));
         sb.Append(string.Format(" | Change: {0,-30}", this.stateChange));
         return sb.ToString();
      }
   }
}
