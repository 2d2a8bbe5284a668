/*
 * Translates values from the MbnApi mobile broadband interop enums into the helper's own enums,
 * and in two cases back again. Single-valued states (activation, PIN mode, PIN state, radio, ready
 * state, register state) go through switch statements that map each named API member to its
 * internal counterpart; any other value logs a warning through MbnHelperLogger and yields an
 * Unknown member instead of throwing. Bit-flag sets (data class, provider state) are translated
 * one flag at a time, testing each API bit and OR-ing in the matching internal bit, so
 * combinations carry over while bits not named in the checks do not. The class holds no state, and
 * nothing depends on the order in which its methods are called.
 */
namespace MbnHelper
{
    using System.Diagnostics;
    using MbnApi;

    /// <summary>
    /// class that converts from the api values to the internal values
    /// </summary>
    internal static class MbnApiConverter
    {
        #region Methods

        /// <summary>
        /// converts from the api value to the internal value
        /// </summary>
        /// <param name="apiValue">api value</param>
        /// <returns>internal value</returns>
        internal static MbnApiActivationState ActivationStateFromApi(MBN_ACTIVATION_STATE apiValue)
        {
            // Each named API state maps to the like-named internal member; any other numeric
            // value, such as a raw cast the enum does not name, falls through to default.
            switch (apiValue)
            {
                case MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_ACTIVATED:
                    return MbnApiActivationState.Activated;
                case MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_ACTIVATING:
                    return MbnApiActivationState.Activating;
                case MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_DEACTIVATED:
                    return MbnApiActivationState.Deactivated;
                case MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_DEACTIVATING:
                    return MbnApiActivationState.Deactivating;
                case MBN_ACTIVATION_STATE.MBN_ACTIVATION_STATE_NONE:
                    return MbnApiActivationState.None;
                default:
                    // The raw value goes into the warning so unmapped states can be traced in
                    // logs; callers get Unknown rather than an exception and must be ready to
                    // handle it.
                    MbnHelperLogger.Log(TraceLevel.Warning, "MbnApiConverter: unknown MBN_ACTIVATION_STATE = {0}", apiValue);
                    return MbnApiActivationState.Unknown;
            }
        }

        /// <summary>
        /// converts from the api value to the internal value
        /// </summary>
        /// <param name="apiValue">api value</param>
        /// <returns>internal value</returns>
        internal static MbnApiDataClass DataClassFromApi(MBN_DATA_CLASS apiValue)
        {
            // The result starts at Unknown and only gains bits below, so an input with none of the
            // listed flags comes back as Unknown unchanged.
            MbnApiDataClass internalValue = MbnApiDataClass.Unknown;
            // Each check tests one bit with a mask instead of comparing for equality, so combined
            // input keeps every recognized flag: GPRS|UMTS passes this test and the UMTS test, and
            // the result holds both Gprs and Umts.
            if ((apiValue & MBN_DATA_CLASS.MBN_DATA_CLASS_GPRS) != 0)
            {
                internalValue |= MbnApiDataClass.Gprs;
            }

            if ((apiValue & MBN_DATA_CLASS.MBN_DATA_CLASS_EDGE) != 0)
            {
                internalValue |= MbnApiDataClass.Edge;
            }

            if ((apiValue & MBN_DATA_CLASS.MBN_DATA_CLASS_UMTS) != 0)
            {
                internalValue |= MbnApiDataClass.Umts;
            }

            if ((apiValue & MBN_DATA_CLASS.MBN_DATA_CLASS_HSDPA) != 0)
            {
                internalValue |= MbnApiDataClass.Hsdpa;
            }

            if ((apiValue & MBN_DATA_CLASS.MBN_DATA_CLASS_LTE) != 0)
            {
                internalValue |= MbnApiDataClass.Lte;
            }

            if ((apiValue & MBN_DATA_CLASS.MBN_DATA_CLASS_HSUPA) != 0)
            {
                internalValue |= MbnApiDataClass.Hsupa;
            }

            if ((apiValue & MBN_DATA_CLASS.MBN_DATA_CLASS_1XRTT) != 0)
            {
                internalValue |= MbnApiDataClass.OneXRtt;
            }

            if ((apiValue & MBN_DATA_CLASS.MBN_DATA_CLASS_1XEVDO) != 0)
            {
                internalValue |= MbnApiDataClass.OneXEvdo;
            }

            if ((apiValue & MBN_DATA_CLASS.MBN_DATA_CLASS_1XEVDO_REVA) != 0)
            {
                internalValue |= MbnApiDataClass.OneXEvdoReva;
            }

            if ((apiValue & MBN_DATA_CLASS.MBN_DATA_CLASS_1XEVDV) != 0)
            {
                internalValue |= MbnApiDataClass.OneXEvdv;
            }

            if ((apiValue & MBN_DATA_CLASS.MBN_DATA_CLASS_3XRTT) != 0)
            {
                internalValue |= MbnApiDataClass.ThreeXRtt;
            }

            if ((apiValue & MBN_DATA_CLASS.MBN_DATA_CLASS_1XEVDO_REVB) != 0)
            {
                internalValue |= MbnApiDataClass.OneXEvdoRevb;
            }

            if ((apiValue & MBN_DATA_CLASS.MBN_DATA_CLASS_UMB) != 0)
            {
                internalValue |= MbnApiDataClass.Umb;
            }

            // Custom is tested like every other bit; API bits not named in any of these fourteen
            // checks are not carried into the result.
            if ((apiValue & MBN_DATA_CLASS.MBN_DATA_CLASS_CUSTOM) != 0)
            {
                internalValue |= MbnApiDataClass.Custom;
            }

            // Logged at Info on every call, with the raw input in hex beside the flag names, so a
            // log line shows whether any API bits had no internal counterpart.
            MbnHelperLogger.Log(TraceLevel.Info, "DataClassFromApi:oldValue=0x{0};newValue={1}", ((uint)apiValue).ToString("X"), internalValue.ToString());
            return internalValue;
        }

        /// <summary>
        /// converts from the internal value to the api value
        /// </summary>
        /// <param name="internalValue">internal value</param>
        /// <returns>api value</returns>
        internal static MbnApi.MBN_DATA_CLASS DataClassToApi(MbnApiDataClass internalValue)
        {
            // Starting from NONE means an internal value with none of the checked flags set
            // converts to NONE.
            MBN_DATA_CLASS apiValue = MBN_DATA_CLASS.MBN_DATA_CLASS_NONE;
            // Uses the same fourteen flag pairs as DataClassFromApi in the opposite direction; a
            // new flag has to be added to both methods or it will convert one way only.
            if ((internalValue & MbnApiDataClass.Gprs) != 0)
            {
                apiValue |= MBN_DATA_CLASS.MBN_DATA_CLASS_GPRS;
            }

            if ((internalValue & MbnApiDataClass.Edge) != 0)
            {
                apiValue |= MBN_DATA_CLASS.MBN_DATA_CLASS_EDGE;
            }

            if ((internalValue & MbnApiDataClass.Umts) != 0)
            {
                apiValue |= MBN_DATA_CLASS.MBN_DATA_CLASS_UMTS;
            }

            if ((internalValue & MbnApiDataClass.Hsdpa) != 0)
            {
                apiValue |= MBN_DATA_CLASS.MBN_DATA_CLASS_HSDPA;
            }

            if ((internalValue & MbnApiDataClass.Lte) != 0)
            {
                apiValue |= MBN_DATA_CLASS.MBN_DATA_CLASS_LTE;
            }

            if ((internalValue & MbnApiDataClass.Hsupa) != 0)
            {
                apiValue |= MBN_DATA_CLASS.MBN_DATA_CLASS_HSUPA;
            }

            if ((internalValue & MbnApiDataClass.OneXRtt) != 0)
            {
                apiValue |= MBN_DATA_CLASS.MBN_DATA_CLASS_1XRTT;
            }

            if ((internalValue & MbnApiDataClass.OneXEvdo) != 0)
            {
                apiValue |= MBN_DATA_CLASS.MBN_DATA_CLASS_1XEVDO;
            }

            if ((internalValue & MbnApiDataClass.OneXEvdoReva) != 0)
            {
                apiValue |= MBN_DATA_CLASS.MBN_DATA_CLASS_1XEVDO_REVA;
            }

            if ((internalValue & MbnApiDataClass.OneXEvdv) != 0)
            {
                apiValue |= MBN_DATA_CLASS.MBN_DATA_CLASS_1XEVDV;
            }

            if ((internalValue & MbnApiDataClass.ThreeXRtt) != 0)
            {
                apiValue |= MBN_DATA_CLASS.MBN_DATA_CLASS_3XRTT;
            }

            if ((internalValue & MbnApiDataClass.OneXEvdoRevb) != 0)
            {
                apiValue |= MBN_DATA_CLASS.MBN_DATA_CLASS_1XEVDO_REVB;
            }

            if ((internalValue & MbnApiDataClass.Umb) != 0)
            {
                apiValue |= MBN_DATA_CLASS.MBN_DATA_CLASS_UMB;
            }

            if ((internalValue & MbnApiDataClass.Custom) != 0)
            {
                apiValue |= MBN_DATA_CLASS.MBN_DATA_CLASS_CUSTOM;
            }

            // Mirrors the logging in DataClassFromApi, with the names and the hex value in the
            // opposite order.
            MbnHelperLogger.Log(TraceLevel.Info, "DataClassToApi:oldValue={0};MBN_DATA_CLASS Value=0x{1}", internalValue.ToString(), ((uint)apiValue).ToString("X"));
            return apiValue;
        }

        /// <summary>
        /// converts from the api value to the internal value
        /// </summary>
        /// <param name="apiValue">api value</param>
        /// <returns>internal value</returns>
        internal static MbnApiPinMode PinModeFromApi(MBN_PIN_MODE apiValue)
        {
            // Only the DISABLED and ENABLED members are recognized; anything else becomes Unknown.
            switch (apiValue)
            {
                case MBN_PIN_MODE.MBN_PIN_MODE_DISABLED:
                    return MbnApiPinMode.Disabled;
                case MBN_PIN_MODE.MBN_PIN_MODE_ENABLED:
                    return MbnApiPinMode.Enabled;
                // The warning keeps the raw value, as the other converters do, before Unknown is
                // returned.
                default: MbnHelperLogger.Log(TraceLevel.Warning, "MbnApiConverter: unknown MBN_PIN_MODE = {0}", apiValue);
                    return MbnApiPinMode.Unknown;
            }
        }

        /// <summary>
        /// converts from the api value to the internal value
        /// </summary>
        /// <param name="apiValue">api value</param>
        /// <returns>internal value</returns>
        internal static MbnApiPinState PinStateFromApi(MBN_PIN_STATE apiValue)
        {
            // Three API states (ENTER, NONE, UNBLOCK) are mapped; MBN_PIN_STATE_NONE becomes the
            // named None member, which is distinct from the Unknown fallback.
            switch (apiValue)
            {
                case MBN_PIN_STATE.MBN_PIN_STATE_ENTER:
                    return MbnApiPinState.Enter;
                case MBN_PIN_STATE.MBN_PIN_STATE_NONE:
                    return MbnApiPinState.None;
                case MBN_PIN_STATE.MBN_PIN_STATE_UNBLOCK:
                    return MbnApiPinState.Unblock;
                default:
                    MbnHelperLogger.Log(TraceLevel.Warning, "MbnApiConverter: unknown MBN_PIN_STATE = {0}", apiValue);
                    return MbnApiPinState.Unknown;
            }
        }

        /// <summary>
        /// converts from the api value to the internal value
        /// </summary>
        /// <param name="apiValue">api value</param>
        /// <returns>internal value</returns>
        internal static MbnApiRadio RadioFromApi(MBN_RADIO apiValue)
        {
            // Only OFF and ON are mapped; any other value is logged and returned as Unknown.
            switch (apiValue)
            {
                case MBN_RADIO.MBN_RADIO_OFF:
                    return MbnApiRadio.Off;
                case MBN_RADIO.MBN_RADIO_ON:
                    return MbnApiRadio.On;
                default:
                    MbnHelperLogger.Log(TraceLevel.Warning, "MbnApiConverter: unknown MBN_RADIO = {0}", apiValue);
                    return MbnApiRadio.Unknown;
            }
        }

        /// <summary>
        /// converts from the internal value to the api value
        /// </summary>
        /// <param name="internalValue">internal value</param>
        /// <returns>api value</returns>
        internal static MBN_RADIO RadioToApi(MbnApiRadio internalValue)
        {
            // Reverse of RadioFromApi: only Off and On have API counterparts, so Unknown or any
            // other value takes the default branch.
            switch (internalValue)
            {
                case MbnApiRadio.Off:
                    return MBN_RADIO.MBN_RADIO_OFF;
                case MbnApiRadio.On:
                    return MBN_RADIO.MBN_RADIO_ON;
                default:
                    MbnHelperLogger.Log(TraceLevel.Warning, "MbnApiConverter: unknown MbnApiRadio = {0}", internalValue);
                    // Rather than one of the two named API members, the default branch returns a
                    // cast of -1, so whatever passes this result on to the API hands it that raw
                    // number.
                    return (MBN_RADIO)(-1);
            }
        }

        /// <summary>
        /// converts from the api value to the internal value
        /// </summary>
        /// <param name="apiValue">api value</param>
        /// <returns>internal value</returns>
        internal static MbnApiReadyState ReadyStateFromApi(MBN_READY_STATE apiValue)
        {
            // Eight named ready states map one to one; unrecognized values are logged and returned
            // as Unknown.
            switch (apiValue)
            {
                case MBN_READY_STATE.MBN_READY_STATE_BAD_SIM:
                    return MbnApiReadyState.BadSim;
                case MBN_READY_STATE.MBN_READY_STATE_DEVICE_BLOCKED:
                    return MbnApiReadyState.DeviceBlocked;
                case MBN_READY_STATE.MBN_READY_STATE_DEVICE_LOCKED:
                    return MbnApiReadyState.DeviceLocked;
                case MBN_READY_STATE.MBN_READY_STATE_FAILURE:
                    return MbnApiReadyState.Failure;
                case MBN_READY_STATE.MBN_READY_STATE_INITIALIZED:
                    return MbnApiReadyState.Initialized;
                case MBN_READY_STATE.MBN_READY_STATE_NOT_ACTIVATED:
                    return MbnApiReadyState.NotActivated;
                case MBN_READY_STATE.MBN_READY_STATE_OFF:
                    return MbnApiReadyState.Off;
                case MBN_READY_STATE.MBN_READY_STATE_SIM_NOT_INSERTED:
                    return MbnApiReadyState.SimNotInserted;
                default:
                    MbnHelperLogger.Log(TraceLevel.Warning, "MbnApiConverter: unknown MBN_READY_STATE = {0}", apiValue);
                    return MbnApiReadyState.Unknown;
            }
        }

        /// <summary>
        /// converts from the api value to the internal value
        /// </summary>
        /// <param name="apiValue">api value</param>
        /// <returns>internal value</returns>
        internal static MbnApiRegisterState RegisterStateFromApi(MBN_REGISTER_STATE apiValue)
        {
            // Seven named registration states map one to one, with MBN_REGISTER_STATE_NONE
            // becoming None and only unrecognized values becoming Unknown.
            switch (apiValue)
            {
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_DENIED:
                    return MbnApiRegisterState.Denied;
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_DEREGISTERED:
                    return MbnApiRegisterState.Deregistered;
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_HOME:
                    return MbnApiRegisterState.Home;
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_NONE:
                    return MbnApiRegisterState.None;
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_PARTNER:
                    return MbnApiRegisterState.Partner;
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_ROAMING:
                    return MbnApiRegisterState.Roaming;
                case MBN_REGISTER_STATE.MBN_REGISTER_STATE_SEARCHING:
                    return MbnApiRegisterState.Searching;
                default:
                    MbnHelperLogger.Log(TraceLevel.Warning, "MbnApiConverter: unknown MBN_REGISTER_STATE = {0}", apiValue);
                    return MbnApiRegisterState.Unknown;
            }
        }

        /// <summary>
        /// converts from the api value to the internal value
        /// </summary>
        /// <param name="apiValue">api value</param>
        /// <returns>internal value</returns>
        internal static MbnApiProviderState ProviderStateFromApi(MBN_PROVIDER_STATE apiValue)
        {
            // Unlike DataClassFromApi, this starts from a literal zero rather than a named member,
            // so an input with none of the five checked flags returns zero.
            MbnApiProviderState internalValue = 0;
            // Each provider flag is tested on its own, so combined states survive: HOME|REGISTERED
            // passes this method's second and fourth checks and yields Home|Registered.
            if ((apiValue & MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_FORBIDDEN) != 0)
            {
                internalValue |= MbnApiProviderState.Forbidden;
            }

            if ((apiValue & MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_HOME) != 0)
            {
                internalValue |= MbnApiProviderState.Home;
            }

            if ((apiValue & MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_PREFERRED) != 0)
            {
                internalValue |= MbnApiProviderState.Preferred;
            }

            if ((apiValue & MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_REGISTERED) != 0)
            {
                internalValue |= MbnApiProviderState.Registered;
            }

            if ((apiValue & MBN_PROVIDER_STATE.MBN_PROVIDER_STATE_VISIBLE) != 0)
            {
                internalValue |= MbnApiProviderState.Visible;
            }

            // No log is written here, so API provider bits outside the five checked flags are not
            // carried into the result and leave no trace.
            return internalValue;
        }

        #endregion
    }
}
