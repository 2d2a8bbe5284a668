using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    /// <summary>
    /// Asks whether this response of the device should be traced. The handler may set
    /// IsErrResponse to mark the response as an error; the wrapper reads it back.
    /// </summary>
    public class TraceFilterDataRxEventArgs : EventArgs
    {
        public TraceFilterDataRxEventArgs(string response, bool isErrResponse)
        {
            this.response = response;
            this.isErrResponse = isErrResponse;
        }

        public string Response { get { return response; } }

        public bool IsErrResponse { internal get { return isErrResponse; } set { isErrResponse = value; } }

        private readonly string response;

        private bool isErrResponse;
    }
}
