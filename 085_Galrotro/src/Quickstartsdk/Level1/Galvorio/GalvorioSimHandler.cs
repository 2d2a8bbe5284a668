/*
 * Queries and changes a device's SIM PIN state over HTTP, always against the one device URL given
 * at construction, and implements IRndisSimHandler. GetSimData sends two GET requests, SIM status
 * first and then device information, and merges both results through CommonFunctions.Convert into
 * a Sim. ExecutePinOperation posts a PIN or PUK request whose body carries an operation code and
 * the Token. WaitingForResultExecutingOperation is only a fixed pause per operation type. Token
 * has to be set before a PIN operation for it to reach the request body.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using CommonObjects.Level0;
using Quickstartsdk.Level0;

namespace Quickstartsdk.Level1.Galvorio
{
    // gets the sim state of a device
    // will be created for each type of device
    internal class GalvorioSimHandler:IRndisSimHandler
    {
        /// <summary>
        /// Passed as the timeout to both GET queries in GetSimData; the PIN POST is sent without an
        /// explicit timeout here.
        /// </summary>
        private const int ShortTimeout = 3000;

        private const string QuerySimCardStateCommand = "pin/status";
        private const string PinOperationCommand = "pin/operate";
        private const string QueryDeviceInformationCommand = "device/information";

        private readonly string deviceUrlString;
        /// <summary>
        /// Can only be set from outside; it is read only when the PIN operation body is built.
        /// </summary>
        public string Token { private get; set; }

        internal GalvorioSimHandler(String urlStr)
        {
            deviceUrlString = urlStr;
        }

        // @GeneratedMethodStub("CheckPinStatus")
        public Sim GetSimData()
        {
            // The result is either an ErrorResponse or the deserialised QuerySimCardStateResponse;
            // any other object falls through to the null check below.
            object obj = CommonFunctions.SendGetCommand(deviceUrlString, QuerySimCardStateCommand, ShortTimeout, typeof(QuerySimCardStateResponse));
            if (obj is ErrorResponse)
            {
                var error = (ErrorResponse)obj;
                Logger.Log(TraceLevel.Error, "GalvorioSimHandler.GetSimData(1): Http error code = " + error.Code + ". Description = " + error.Message);
                return null;
            }

            var response = obj as QuerySimCardStateResponse;
            // A non-error object of another type, or null, means the reply could not be
            // deserialised, so no Sim is produced.
            if (response == null)
            {
                Logger.Log(TraceLevel.Error, "GalvorioSimHandler.GetSimData(1): XML serializer error.");
                return null;
            }

            obj = CommonFunctions.SendGetCommand(deviceUrlString, QueryDeviceInformationCommand, ShortTimeout, typeof(QueryDeviceInformationResponse));
            if (obj is ErrorResponse)
            {
                var error = (ErrorResponse)obj;
                Logger.Log(TraceLevel.Error, "GalvorioSimHandler.GetSimData(2). Http error code = " + error.Code + ". Description = " + error.Message);
                return null;
            }

            QuickStartDeviceData data = null;
            // If the device-information reply is neither an error nor the expected type, data
            // stays null and the SIM state is still converted without it.
            var queryDeviceInformationResponse = obj as QueryDeviceInformationResponse;
            if (queryDeviceInformationResponse != null)
            {
                data = CommonFunctions.Convert(null, queryDeviceInformationResponse, string.Empty);
            }

            return CommonFunctions.Convert(response, data);
        }

        // @GeneratedMethodStub("Pin operation, used to pin/puk operation")
        public bool ExecutePinOperation(PinOperationType op, string currentPin, string newPin, string puk)
        {
            // The command path is appended directly to the device URL, with no separator added.
            var uri = deviceUrlString + PinOperationCommand;
            string operation = string.Empty;

            // Each operation type maps to a single-digit code that is sent in the request body.
            switch (op)
            {
                case PinOperationType.PinValidation:
                    operation = "0";
                    break;
                case PinOperationType.PinEnable:
                    operation = "1";
                    break;
                case PinOperationType.PinDisable:
                    operation = "2";
                    break;
                case PinOperationType.PinModification:
                    operation = "3";
                    break;
                case PinOperationType.PukUnlock:
                    operation = "4";
                    break;
            }

            string body = CommonFunctions.GetRequestString(operation, currentPin, newPin, puk,
                typeof(PinOperationRequest), Token);

            try
            {
                // Asking for typeof(string) returns the raw reply text rather than a parsed
                // object.
                object obj = CommonFunctions.SendPostCommand(uri, body, typeof(string));
                if (obj is ErrorResponse)
                {
                    var error = (ErrorResponse)obj;
                    Logger.Log(TraceLevel.Error, "GalvorioSimHandler.ExecutePinOperation(" + operation + "). Http error code = " + error.Code + ". Description = " + error.Message);
                    return false;
                }

                var response = obj as string;
                if (response == null)
                {
                    Logger.Log(TraceLevel.Error, "GalvorioSimHandler.ExecutePinOperation: XML serializer error.");
                    return false;
                }

                // Success depends only on the reply text containing "OK" anywhere; any other text
                // returns false and is not logged.
                return response.Contains("OK");
            }
            catch (Exception ex)
            {
                // Exceptions from building or sending the request are logged and reported as
                // false, so callers only ever see the boolean.
                Logger.Log(TraceLevel.Error, ex.ToString());
                return false;
            }
        }

        // @GeneratedMethodStub("Pin operation, used to pin/puk operation")
        public void WaitingForResultExecutingOperation(PinOperationType op)
        {
            // PukUnlock and any operation not listed keep 0, so Thread.Sleep(0) returns at once
            // after giving up the time slice.
            int sleepTime = 0;

            switch (op)
            {
                case PinOperationType.PinValidation:
                    sleepTime = 500;
                    break;
                case PinOperationType.PinEnable:
                case PinOperationType.PinDisable:
                case PinOperationType.PinModification:
                    sleepTime = 200;
                    break;

            }

            Thread.Sleep(sleepTime);
        }
	}
}
