namespace MbnHelper
{
    using System;
    using System.Linq;

    using MbnApi;

    /// <summary>
    /// Class containing query complete callback arguments
    /// </summary>
    internal class QueryCompleteEventArgs : EventArgs
    {
        /// <summary>
        /// device service ID
        /// </summary>
        private IMbnDeviceService deviceService;

        /// <summary>
        /// device services - events - response ID, key to device service functions and events
        /// </summary>
        private uint responseID;

        /// <summary>
        /// device Service Data buffer
        /// </summary>
        private Array deviceServiceData;

        /// <summary>
        /// status of the device service event callback
        /// </summary>
        private int status;

        /// <summary>
        /// request ID of the asynchronous request that initiated the callback
        /// </summary>
        private uint requestID;

        /// <summary>
        /// constructor for QueryCompleteEventHandler, takes device services callback and stores its argeuments.
        /// </summary>
        /// <param name="deviceService">device service ID, can be extracted from the IMbnDeviceService instance for MBIM_CID_PHONEBOOK_WRITE</param>
        /// <param name="responseID">device services - events - response ID, key to device service functions and events</param>
        /// <param name="deviceServiceData">device Service Data buffer</param>
        /// <param name="status">status of the device service event callback</param>
        /// <param name="requestID">request ID of the asynchronous request that initiated the callback</param>
        internal QueryCompleteEventArgs(IMbnDeviceService deviceService, uint responseID, Array deviceServiceData, int status, uint requestID)
        {
            this.deviceService = deviceService;
            this.responseID = responseID;
            this.deviceServiceData = deviceServiceData;
            this.status = status;
            this.requestID = requestID;
        }

        /// <summary>
        /// Gets device Service ID
        /// </summary>
        internal IMbnDeviceService DeviceService
        {
            get
            {
                return this.deviceService;
            }
        }

        /// <summary>
        /// Gets device services - events - response ID, key to device service functions and events
        /// </summary>
        internal uint ResponseID
        {
            get
            {
                return this.responseID;
            }
        }

        /// <summary>
        /// Gets device service data buffer
        /// </summary>
        internal Array DeviceServiceData
        {
            get
            {
                return this.deviceServiceData;
            }
        }

        /// <summary>
        /// Gets device services callback status
        /// </summary>
        internal int Status
        {
            get
            {
                return this.status;
            }
        }

        /// <summary>
        /// Gets request ID of the asynchronous request that initiated the callback
        /// </summary>
        internal uint RequestID
        {
            get
            {
                return this.requestID;
            }
        }
    }
}
