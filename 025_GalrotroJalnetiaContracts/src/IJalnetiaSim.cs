using System;

namespace Galrotro.Jalnetia.Contracts
{
    /// <summary>
    /// SIM state and PIN handling; the remaining-attempt counts change through their events.
    /// </summary>
    public interface IJalnetiaSim
    {
        //Properties 

        /// <summary>
        /// SIM status
        /// </summary>
        JalnetiaSimStatus Status { get; }

        /// <summary>
        /// Home operator ID
        /// </summary>
        string HomeOpId { get; }


        /// <summary>
        /// Card ID
        /// </summary>
        string IccId { get; }


        /// <summary>
        /// IMSI
        /// </summary>
        string Imsi { get; }


        /// <summary>
        /// MSISDN
        /// </summary>
        string Msisdn { get; }


        /// <summary>
        /// Requires PIN
        /// </summary>
        bool RequiresPin { get; }


        /// <summary>
        /// Attempts remaining for PIN
        /// </summary>
        int PinAttemptsRemaining { get; }


        /// <summary>
        /// Attempts remaining for PUK
        /// </summary>
        int PukAttemptsRemaining { get; }


        //Methods

        void EnterPin(string pin, object state);

        /// <summary>
        /// PUK entry sets the new PIN given with it.
        /// </summary>
        void EnterPuk(string puk, string pin, object state);

        /// <summary>
        /// Turning the PIN request on or off needs the current PIN.
        /// </summary>
        void SetIsPinRequested(string pin, bool request, object state);

        void ChangePin(string oldPin, string newPin, object state);


        //Events
        
        /// <summary>
        /// Returns remaining attempts count for pin
        /// </summary>
        event Action<int> OnPinAttemptsRemaining;

        /// <summary>
        /// Returns remaining attempts count for puk
        /// </summary>
        event Action<int> OnPukAttemptsRemaining;
        
        event Action<IJalnetiaRequestResult> OnIsPinRequestedChange;

        event Action<IJalnetiaRequestResult> OnChangePin;

        event Action<IJalnetiaRequestResult> OnEnterPin;

        event Action<IJalnetiaRequestResult> OnEnterPuk;

        event Action<JalnetiaSimStatus> OnStatus;
    }
}
