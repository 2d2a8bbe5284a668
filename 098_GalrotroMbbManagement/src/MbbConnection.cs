/*
 * Wraps one mobile broadband connection of a device and relays connect and disconnect requests to
 * the native MbnApi connection. SetMbnConnection fills the ids and states from a native connection
 * object. Connect and Disconnect then look up the device's interface through the manager by
 * DeviceId on every call, fetch its current connection and issue the request. Each failure path
 * stores an MbnError in Error, reports this object to the manager's connecting or disconnecting
 * failure handler and returns 0. Success returns the request id given back by the native call.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using MbnApi;

namespace Galrotro.MbbManagement
{
    internal class MbbConnection : IMbbConnection, IMbbObject
    {
        /// <summary>
        /// Owning manager, used to look up the device and interface by DeviceId and as the target
        /// of the failure callbacks in Connect and Disconnect.
        /// </summary>
        private MbbManager m_mbbManager;

        /// <summary>
        /// Starts not valid, with empty ids, an OK error and both states None. Until
        /// SetMbnConnection runs with a non-null connection, DeviceId stays empty and the manager
        /// lookups use that empty id.
        /// </summary>
        public MbbConnection(MbbManager manager)
        {
            this.m_mbbManager = manager;
            this.ConnectionId = string.Empty;
            this.DeviceId = string.Empty;
            this.Error = MbnError.E_MBN_OK;
            this.IsValid = false;
            this.State = MbbConnectionState.None;
            this.VoiceCallState = MbbVoiceCallState.None;
        }

        /// <summary>
        /// A null connection leaves every property unchanged.
        /// </summary>
        internal void SetMbnConnection(MbnApi.IMbnConnection connection)
        {
            if (connection != null)
            {
                // The ids are copied before the state query, so they are kept even when that query
                // throws.
                this.ConnectionId = connection.ConnectionID;
                this.DeviceId = connection.InterfaceID;

                MbnApi.MBN_ACTIVATION_STATE state;
                string voiceCallState = string.Empty;

                try
                {
                    connection.GetConnectionState(out state, out voiceCallState);
                    // The casts carry the native numeric values over unchanged, so the
                    // MbbConnectionState and MbbVoiceCallState values have to line up with the
                    // native ones.
                    this.State = (MbbConnectionState)state;
                    this.VoiceCallState = (MbbVoiceCallState)connection.GetVoiceCallState();
                }
                catch (COMException ex)
                {
                    this.State = MbbConnectionState.None;
                    // ErrorCode is a signed HRESULT; casting through uint keeps its bits, so
                    // failure codes with the high bit set map onto the unsigned MbnError values.
                    MbnError err = (MbnError)(uint)ex.ErrorCode;
                    this.Error = err;

                    // For PIN required, pending, bad SIM and SIM not inserted, the method logs
                    // only a verbose line and returns early. It skips the error-level exception
                    // log that every other COM code gets.
                    if (err == MbnError.E_MBN_PIN_REQUIRED || err == MbnError.E_PENDING || err == MbnError.E_MBN_BAD_SIM || err == MbnError.E_MBN_SIM_NOT_INSERTED)
                    {
                        MbbConnection.LogMessage(TraceLevel.Verbose, "SetMbnConnection: " + err.ToString());
                        return;
                    }
                    MbbConnection.LogException(ex, "SetMbnConnection() COMException => " + this.Error);
                }
                catch (Exception ex)
                {
                    this.State = MbbConnectionState.None;
                    // Non-COM failures carry no HRESULT, so Error is set to ERROR_NOT_FOUND for
                    // them; Connect and Disconnect do the same.
                    this.Error = MbnError.ERROR_NOT_FOUND;
                    MbbConnection.LogException(ex, "SetMbnConnection() Exception => " + this.Error);
                }
            }
        }

        public string ConnectionId { get; internal set; }
        public MbbConnectionState State { get; private set; }
        public MbbVoiceCallState VoiceCallState { get; private set; }

        /// <summary>
        /// Connects with the device's default profile. If no device matches DeviceId, or that
        /// profile is not an MbbProfile, the profile is null and the overload reports
        /// E_MBN_INVALID_PROFILE.
        /// </summary>
        public ulong Connect()
        {
            IMbbDevice device = this.m_mbbManager.GetMbbDevice(this.DeviceId);
            MbbProfile profile = device == null ? null : device.DefaultProfile as MbbProfile;
            return this.Connect(profile);
        }

        /// <summary>
        /// Checks run in order: the profile, then the interface for DeviceId, then that interface's
        /// connection. Each missing piece sets Error, calls HandleOnConnectingFailure and returns
        /// 0, so the manager is told once per failed attempt.
        /// </summary>
        public ulong Connect(IMbbProfile profile)
        {
            if (profile == null)
            {
                MbbConnection.LogMessage(TraceLevel.Error, "Connect() EX Profile == null");
                this.Error = MbnError.E_MBN_INVALID_PROFILE;
                this.m_mbbManager.HandleOnConnectingFailure(this);
                return 0;
            }
            // The interface is looked up afresh on each call rather than held, so a device that
            // has gone away yields null here.
            MbnApi.IMbnInterface myInterface = this.m_mbbManager.GetMbnInterface(this.DeviceId);
            if (myInterface == null)
            {
                MbbConnection.LogMessage(TraceLevel.Error, "Connect() EX mbnInterface == null");
                this.Error = MbnError.E_MBN_FAILURE;
                this.m_mbbManager.HandleOnConnectingFailure(this);
                return 0;
            }
            MbbConnection.LogMessage(TraceLevel.Info, "Connect().mbnInterface => " + myInterface.GetType());

            uint requestId = 0;
            MbnApi.IMbnConnection connection = null;
            try
            {
                connection = myInterface.GetConnection();
                if (connection == null)
                {
                    MbbConnection.LogMessage(TraceLevel.Error, "Connect() EX mbnConnection == null");
                    this.Error = MbnError.E_MBN_FAILURE;
                    this.m_mbbManager.HandleOnConnectingFailure(this);
                    return 0;
                }
                MbbConnection.LogMessage(TraceLevel.Info, "Connect().mbnConnection   => " + connection.GetType());

                // Profile mode connects by the profile's Name. The native call writes the request
                // id into requestId, which is widened to ulong on return.
                connection.Connect(MbnApi.MBN_CONNECTION_MODE.MBN_CONNECTION_MODE_PROFILE, profile.Name, out requestId);
            }
            catch (COMException ex)
            {
                this.Error = (MbnError)(uint)ex.ErrorCode;
                MbbConnection.LogException(ex, "Connect() COMException => " + this.Error);
                this.m_mbbManager.HandleOnConnectingFailure(this);
                return 0;
            }
            catch (Exception ex)
            {
                this.Error = MbnError.ERROR_NOT_FOUND;
                MbbConnection.LogException(ex, "Connect() EX System");
                this.m_mbbManager.HandleOnConnectingFailure(this);
                return 0;
            }

            return requestId;
        }

        /// <summary>
        /// Works like Connect without a profile. A missing interface or connection, or any
        /// exception, sets Error, calls HandleOnDisconnectingFailure and returns 0; otherwise the
        /// native Disconnect's request id is returned.
        /// </summary>
        public ulong Disconnect()
        {
            MbnApi.IMbnInterface myInterface = this.m_mbbManager.GetMbnInterface(this.DeviceId);
            if (myInterface == null)
            {
                MbbConnection.LogMessage(TraceLevel.Error, "Disconnect() EX mbnInterface == null");
                this.Error = MbnError.E_MBN_FAILURE;
                this.m_mbbManager.HandleOnDisconnectingFailure(this);
                return 0;
            }
            MbbConnection.LogMessage(TraceLevel.Info, "Disconnect().mbnInterface => " + myInterface.GetType());

            uint requestId = 0;
            MbnApi.IMbnConnection connection = null;
            try
            {
                connection = myInterface.GetConnection();
                if (connection == null)
                {
                    MbbConnection.LogMessage(TraceLevel.Error, "Disconnect() EX mbnConnection == null");
                    this.Error = MbnError.E_MBN_FAILURE;
                    this.m_mbbManager.HandleOnDisconnectingFailure(this);
                    return 0;
                }
                MbbConnection.LogMessage(TraceLevel.Info, "Disconnect().mbnConnection   => " + connection.GetType());

                connection.Disconnect(out requestId);
            }
            catch (COMException ex)
            {
                this.Error = (MbnError)(uint)ex.ErrorCode;
                MbbConnection.LogException(ex, "Disconnect() COMException => " + this.Error);
                this.m_mbbManager.HandleOnDisconnectingFailure(this);
                return 0;
            }
            catch (Exception ex)
            {
                this.Error = MbnError.ERROR_NOT_FOUND;
                MbbConnection.LogException(ex, "Disconnect() EX System");
                this.m_mbbManager.HandleOnDisconnectingFailure(this);
                return 0;
            }

            return requestId;
        }

        /// <summary>
        /// Set only by SetMbnConnection from the native InterfaceID, and used as the lookup key for
        /// both the device and the interface.
        /// </summary>
        public string DeviceId { get; private set; }
        public bool IsValid { get; internal set; }
        public MbnError Error { get; internal set; }

        private static void LogMessage(TraceLevel level, string message)
        {
            MbbLogger.LogMessage(level, "*MBNC " + message);
        }

        private static void LogException(Exception ex, string message)
        {
            MbbLogger.LogException(ex, "*MBN " + message);
        }
    }
}
