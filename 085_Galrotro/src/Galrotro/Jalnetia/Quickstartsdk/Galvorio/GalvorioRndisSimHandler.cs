/*
 * Handles SIM tasks over the device's web interface: status and lock-state queries go out as GET
 * and PIN operations as POST. Each URL is the base URL given at construction plus a fixed command
 * path. The runtime type of each reply decides the outcome. An ErrorResponse is logged and becomes
 * null or false, the expected type is used, and anything else is logged as a serializer error.
 * Token, set from outside, is placed into the posted PIN request.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using CommonObjects.Level0;
using Galrotro.Jalnetia.Contracts;
using Galrotro.Jalnetia.Quickstartsdk.Internal;

namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
    internal class GalvorioRndisSimHandler : IRndisSimHandler
    {
        /// <summary>
        /// Timeout passed with each GET sent here.
        /// </summary>
        private const int shortTimeOut = 3000;
        private const int longTomeOut = 20000;
        // commands
        private const string querySimLockStateCommand = "pin/simlock";
        private const string querySimCommand = "pin/status";
        private const string pinValidationCommand = "pin/operate";
        private const string deviceInfoCommand = "device/information";

        string deviceUrlString;

        /// <summary>
        /// Initializes a new instance of the <see cref="GalvorioRndisSimHandler"/> class .
        /// </summary>
        /// <param name="urlStr">String Url</param>
        internal GalvorioRndisSimHandler(string urlStr)
        {
            this.deviceUrlString = urlStr;
        }

        /// <summary>
        /// Write-only from outside, and read only when the PIN request is built.
        /// </summary>
        public string Token { private get; set; }

        /// <summary>
        /// Method that is run by the Thread which triggers the appropriate Http operation to retrieve the device information.
        /// </summary>
        public QsSimData GetSimData()
        {
            SimState response = null;
            GalvorioRndisDeviceInfo deviceInfo = null;
            // Step one asks for the SIM status, and only a SimState result leads on to the device
            // information query.
            object responseObject = CommonFunctions.SendGetCommand(this.deviceUrlString, querySimCommand, "GET", shortTimeOut, "text", typeof(SimState));
            // Logged with the HTTP code and message, and the method returns null without asking
            // for device info.
            if (responseObject is ErrorResponse)
            {
                ErrorResponse errorResponse = responseObject as ErrorResponse;
                Logger.Log(TraceLevel.Error, "GalvorioRndisSimHandler.GetSimState(). Http error code " + errorResponse.Code + ". Description " + errorResponse.Message);
                return null;
            }
            else if (responseObject is SimState)
            {
                response = responseObject as SimState;
                object responseDeviceInfo = CommonFunctions.SendGetCommand(this.deviceUrlString, deviceInfoCommand, "GET", shortTimeOut, "text", typeof(GalvorioRndisDeviceInfo));
                if (responseDeviceInfo is ErrorResponse)
                {
                    ErrorResponse errorResponse = responseDeviceInfo as ErrorResponse;
                    Logger.Log(TraceLevel.Error, "GalvorioRndisDeviceHandler.GetRndisDeviceInfo(1). Http error code " + errorResponse.Code + ". Description " + errorResponse.Message);
                    return null;
                }
                else if (responseDeviceInfo is GalvorioRndisDeviceInfo)
                {
                    deviceInfo = responseDeviceInfo as GalvorioRndisDeviceInfo;
                    // Convert(null) skips the supported-device fields, so manufacturer and model
                    // stay unset. Serial, IMEI, IMSI and versions are copied, and SecurityEnabled
                    // is set to true.
                    response.deviceData = deviceInfo.Convert(null);
                }
                // Also reached when the device info reply is neither an error nor device info; the
                // SIM data is then converted without device data.
                return response.Convert();
            }
            else
            {
                // Reached for any reply that is neither ErrorResponse nor SimState.
                Logger.Log(TraceLevel.Error, "XML serializer error.");
                return null;
            }
        }

        /// <summary>
        /// Method that is run by the Thread which triggers the appropriate Http operation to retrieve the device information.
        /// </summary>
        /// <returns>A SimlockState object.</returns>
        public SimlockState QuerySimLockState()
        {
            SimlockState response = null;
            // Uses the same type dispatch as GetSimData, but any exception from the send is logged
            // and turned into null instead of propagating.
            try
            {
                object result = CommonFunctions.SendGetCommand(this.deviceUrlString, querySimLockStateCommand, "GET", shortTimeOut, "text", typeof(SimlockState));
                if (result is ErrorResponse)
                {
                    ErrorResponse errorResponse = result as ErrorResponse;
                    Logger.Log(TraceLevel.Error, "GalvorioRndisSimHandler.QuerySimLockState(). Http error code " + errorResponse.Code + ". Description " + errorResponse.Message);
                    return null;
                }
                else if (result is SimlockState)
                {
                    response = result as SimlockState;
                    return response;
                }
                else
                {
                    Logger.Log(TraceLevel.Error, "XML serializer error.");
                    return null;
                }
            }
            catch (Exception e)
            {
                Logger.Log(TraceLevel.Error, e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Executes the pin operation.
        /// </summary>
        /// <param name="op">The op.</param>
        /// <param name="currentPin">The current pin.</param>
        /// <param name="newPin">The new pin.</param>
        /// <param name="puk">The puk.</param>
        /// <returns></returns>
        public bool ExecutePinOperation(PinOperationType op, string currentPin, string newPin, string puk)
        {
            // convert into Pin Operation Type into valid device string.
            string isEnable = this.deviceUrlString + pinValidationCommand;
            string type = string.Empty;
            // Maps the operation to the device's numeric type code; for example, PinDisable
            // becomes "2". An operation not listed leaves type empty.
            switch (op)
            {
                case PinOperationType.PinValidation:
                    type = "0";
                    break;
                case PinOperationType.PinEnable:
                    type = "1";
                    break;
                case PinOperationType.PinDisable:
                    type = "2";
                    break;
                case PinOperationType.PinModification:
                    type = "3";
                    break;
                case PinOperationType.PukUnlock:
                    type = "4";
                    break;     
            }

            string pinCommand = type;
           
            // The request body is built from the type code, the three PIN values and the token,
            // shaped by PinOperation.
            string output = CommonFunctions.GetRequestString(pinCommand, currentPin, newPin, puk, typeof(PinOperation),this.Token);

            try
            {
                // The reply is asked for as a raw string rather than a deserialized object.
                object result = CommonFunctions.SendPostCommand(isEnable, output, typeof(string));
                if (result is ErrorResponse)
                {
                    ErrorResponse errorResponse = result as ErrorResponse;
                    Logger.Log(TraceLevel.Error, "GalvorioRndisSimHandler.ExecutePinOperation(" + pinCommand + "). Http error code " + errorResponse.Code + ". Description " + errorResponse.Message);
                    return false;
                }
                else if (result is string)
                {
                    string response = result as string;
                    // Success is a substring test, so any reply text containing OK returns true.
                    if (response.Contains("OK"))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    Logger.Log(TraceLevel.Error, "GalvorioRndisSimHandler.ExecutePinOperation().XML serializer error.");
                    return false;
                }
            }
            catch (Exception e)
            {
                Logger.Log(TraceLevel.Error, e.ToString());
                return false;
            }
        }

        public void WaitingForResultExecutingOperation(PinOperationType op)
        {
            // Blocks the caller to give the device time to apply the operation. In Thread.Sleep
            // milliseconds, enable, disable and modification wait 200, validation waits 500, and
            // PukUnlock or any other value waits 0.
            int time = 0;
            switch (op)
            {
                case PinOperationType.PinEnable:
                case PinOperationType.PinDisable:
                    time = 200;
                    break;
                case PinOperationType.PinModification:
                    time = 200;
                    break;
                case PinOperationType.PinValidation:
                    time = 500;
                    break;
            }   
            System.Threading.Thread.Sleep(time);
        }
    }
}
