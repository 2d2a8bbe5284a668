/*
 * Wraps one mobile broadband connection. SetMbnConnection copies the connection ID, interface ID,
 * activation state and voice call state from an IMbnConnection. Connect and Disconnect look up the
 * interface through MbbManager by DeviceId and ask the API to start or end a profile connection.
 * Both return the API's request ID, or 0 on failure. On failure they first set Error, and
 * sometimes LastError, and then call the manager's matching failure handler, so the caller sees
 * both the 0 and the callback. DeviceId is set only by SetMbnConnection, so until that runs the
 * lookups in Connect and Disconnect use an empty ID.
 */
using System;
using System.Diagnostics;
using System.Text;
using MbnApi;

namespace MbnHelper
{
    internal class MbbConnection
    {
        /// <summary>
        /// Owning manager: it resolves DeviceId to a device and an interface, and it receives the
        /// connecting and disconnecting failure callbacks.
        /// </summary>
        MbbManager m_mbbManager;

        /// <summary>
        /// Starts neutral, with empty IDs, E_MBN_OK, not valid, Unknown activation and no voice
        /// call, until SetMbnConnection fills it in from the API.
        /// </summary>
        public MbbConnection(MbbManager manager)
        {
            m_mbbManager = manager;
            ConnectionId = string.Empty;
            DeviceId = string.Empty;
            Error = MbnError.E_MBN_OK;
            LastError = string.Empty;
            this.IsValid = false;
            this.State = MbnApiActivationState.Unknown;
            this.VoiceCallState = MbbVoiceCallState.None;
        }

        /// <summary>
        /// A null connection leaves every property as it was. The IDs are copied before the state
        /// query, so they stay set even when the query throws.
        /// </summary>
        internal void SetMbnConnection(IMbnConnection connection)
        {
            if (connection != null)
            {
                this.ConnectionId = connection.ConnectionID;
                this.DeviceId = connection.InterfaceID;

                string reason = string.Empty;
                try
                {
                    MbnApi.MBN_ACTIVATION_STATE state;
                    // State is read before the voice call state, so if the state call throws,
                    // VoiceCallState keeps its earlier value.
                    connection.GetConnectionState(out state, out reason);
                    this.State = MbnApiConverter.ActivationStateFromApi(state);
                    this.VoiceCallState = (MbbVoiceCallState)connection.GetVoiceCallState();
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    this.State = MbnApiActivationState.Unknown;
                    // ErrorCode is a signed int. A code with the high bit set comes in negative,
                    // and in the default unchecked context the uint cast reinterprets its bits so
                    // it lines up with the unsigned MbnError values.
                    MbnError hR = (MbnError)((uint)ex.ErrorCode);
                    this.Error = hR;
                    // For these four codes only a Verbose line is written before returning. Error
                    // still holds the code and State is Unknown, the same as on the logged path.
                    if (hR == MbnError.E_MBN_PIN_REQUIRED || hR == MbnError.E_PENDING || hR == MbnError.E_MBN_BAD_SIM || hR == MbnError.E_MBN_SIM_NOT_INSERTED)
                    {
                        LogMessage(TraceLevel.Verbose, "SetMbnConnection: " + hR.ToString());
                        return;
                    }
                    LogException(ex, "SetMbnConnection() COMException => " + this.Error);
                }
                catch (Exception ex2)
                {
                    this.State = MbnApiActivationState.Unknown;
                    // Any non-COM failure is recorded as ERROR_NOT_FOUND, whatever its real cause.
                    this.Error = MbnError.ERROR_NOT_FOUND;
                    LogException(ex2, "SetMbnConnection() Exception => " + this.Error);
                }
            }
        }

        /// <summary>
        /// GetConnectionId
        /// </summary>
        public string ConnectionId { get; internal set; }

        /// <summary>
        /// GetState
        /// </summary>
        public MbnApiActivationState State { get; private set; }
        /// <summary>
        /// Filled by casting the API value straight to MbbVoiceCallState, so its meaning depends on
        /// the two enums sharing numeric values.
        /// </summary>
        internal MbbVoiceCallState VoiceCallState { get; private set; }
        #region Methods

        /// <summary>
        /// Connect with default profile
        /// </summary>
        /// <returns></returns>
        internal ulong Connect()
        {
            // When no device matches DeviceId the profile stays null and Connect(profile) reports the failure.
            var device = m_mbbManager.GetMbbDevice(this.DeviceId);
            MbbProfile profile = (device == null) ? null : device.DefaultProfile;
            return this.Connect(profile);
        }

        /// <summary>
        /// Connect with current or requested profile.
        /// </summary>
        /// <param name="profile"></param>
        /// <returns></returns>
        public ulong Connect(MbbProfile profile)
        {
            // Every early exit in this method follows the same pattern: set Error, call
            // HandleOnConnectingFailure, return 0.
            if (null == profile)
            {
                LogMessage(TraceLevel.Error, "Connect() EX Profile == null");
                this.Error = MbnError.E_MBN_INVALID_PROFILE;
                m_mbbManager.HandleOnConnectingFailure(this);
                return 0;
            }

            // The interface is looked up again by DeviceId on every call; the IMbnConnection given
            // to SetMbnConnection is not reused.
            MbnApi.IMbnInterface mbnInterface = m_mbbManager.GetMbnInterface(this.DeviceId);
            if (null == mbnInterface)
            {
                LogMessage(TraceLevel.Error, "Connect() EX mbnInterface == null");
                this.Error = MbnError.E_MBN_FAILURE;
                this.LastError = "MbnError";
                m_mbbManager.HandleOnConnectingFailure(this);
                return 0;
            }

            LogMessage(TraceLevel.Info, "Connect().mbnInterface => " + mbnInterface.GetType());
            uint reqId = 0;
            MbnApi.IMbnConnection mbnConnection = null;
            try
            {
                mbnConnection = mbnInterface.GetConnection();
                if (null == mbnConnection)
                {
                    LogMessage(TraceLevel.Error, "Connect() EX mbnConnection == null");
                    this.Error = MbnError.E_MBN_FAILURE;
                    this.LastError = "MbnError";
                    m_mbbManager.HandleOnConnectingFailure(this);
                    return 0;
                }

                LogMessage(TraceLevel.Info, "Connect().mbnConnection Profile=" + profile.Name);
                // Only profile.Name is passed, so the profile is chosen by name on the interface.
                // reqId is the value this method hands back on success.
                mbnConnection.Connect(MbnApi.MBN_CONNECTION_MODE.MBN_CONNECTION_MODE_PROFILE, 
                    profile.Name, 
                    out reqId);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                this.Error = (MbnError)((uint)ex.ErrorCode);
                LogException(ex, "Connect() COMException => " + this.Error);
                m_mbbManager.HandleOnConnectingFailure(this);
                return 0;
            }
            catch (ArgumentException ax)
            {
                // Mapped to ERROR_NOT_FOUND, the same as the general catch. The separate catch
                // only changes the log text so that it includes the profile name.
                this.Error = MbnError.ERROR_NOT_FOUND;
                LogException(ax, "Connect() ArgumentException, Profile=" + profile.Name);
                m_mbbManager.HandleOnConnectingFailure(this);
                return 0;
            }
            catch (Exception ex)
            {
                this.Error = MbnError.ERROR_NOT_FOUND;
                LogException(ex, "Connect() EX System");
                m_mbbManager.HandleOnConnectingFailure(this);
                return 0;
            }

            // The request ID is widened from uint to ulong. It marks an accepted request, not a
            // finished connection.
            return reqId;
        }

        /// <summary>
        /// Disconnect with current profile.
        /// </summary>
        /// <returns></returns>
        public ulong Disconnect()
        {
            // Follows Connect without a profile: the same lookups and error mapping, but failures
            // go to HandleOnDisconnectingFailure and there is no separate ArgumentException case.
            MbnApi.IMbnInterface mbnInterface = m_mbbManager.GetMbnInterface(this.DeviceId);
            if (null == mbnInterface)
            {
                LogMessage(TraceLevel.Error, "Disconnect() EX mbnInterface == null");
                this.Error = MbnError.E_MBN_FAILURE;
                this.LastError = "MbnError";
                m_mbbManager.HandleOnDisconnectingFailure(this);
                return 0;
            }

            LogMessage(TraceLevel.Info, "Disconnect().mbnInterface => " + mbnInterface.GetType());
            uint reqId = 0;
            IMbnConnection mbnConnection = null;
            try
            {
                mbnConnection = mbnInterface.GetConnection();
                if (null == mbnConnection)
                {
                    LogMessage(TraceLevel.Error, "Disconnect() EX mbnConnection == null");
                    this.Error = MbnError.E_MBN_FAILURE;
                    this.LastError = "MbnError";
                    m_mbbManager.HandleOnDisconnectingFailure(this);
                    return 0;
                }

                LogMessage(TraceLevel.Info, "Disconnect().mbnConnection   => " + mbnConnection.GetType());
                mbnConnection.Disconnect(out reqId);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                this.Error = (MbnError)((uint)ex.ErrorCode);
                LogException(ex, "Disconnect() COMException => " + this.Error);
                m_mbbManager.HandleOnDisconnectingFailure(this);
                return 0;
            }
            catch (Exception ex)
            {
                this.Error = MbnError.ERROR_NOT_FOUND;
                LogException(ex, "Disconnect() EX System");
                m_mbbManager.HandleOnDisconnectingFailure(this);
                return 0;
            }

            return reqId;
        }

        #endregion

        #region Members

        /// <summary>
        /// GetDeviceId
        /// </summary>
        public string DeviceId { get; private set; }
        /// <summary>
        /// IsValid
        /// </summary>
        public bool IsValid { get; internal set; }
        /// <summary>
        /// Error
        /// </summary>
        public MbnError Error { get; internal set; }
        /// <summary>
        /// Set to the literal "MbnError" only when an interface or connection lookup returns null;
        /// the exception paths leave it unchanged.
        /// </summary>
        public string LastError { get; internal set; }

        #endregion

        #region Methods

        /// <summary>
        /// A fresh instance gives "State=Unknown;DeviceId=", because DeviceId starts empty.
        /// </summary>
        public override string ToString()
        {
            StringBuilder data = new StringBuilder();
            data.Append("State=");
            data.Append(this.State.ToString());
            data.Append(";DeviceId=");
            data.Append(this.DeviceId);
            return data.ToString();
        }

        #endregion

        #region Test

        private static void LogMessage(TraceLevel level, string message)
        {
            // The "*MBNC " prefix marks lines from this class in the shared log.
            MbnHelperLogger.Log(level, "*MBNC " + message);
        }

        private static void LogException(Exception ex, string message)
        {
            // Puts the exception text first, then "*MBN " and the message, and always logs at
            // Error level.
            string msg = String.Format("{0}: *MBN {1}", ex, message);
            MbnHelperLogger.Log(TraceLevel.Error, msg);
        }

        #endregion
    }
}
