namespace MbnHelper
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    using MbnApi;

    /// <summary>
    /// Main class to handle Device Services related commands, such as phonebook services, close services, etc
    /// </summary>
    internal class MbbDevServicesManager
    {
        /// <summary>
        /// Stores the reference to the parent manager
        /// </summary>
        private MbbManager mbbManager;

        /// <summary>
        /// Stores base Device Services class
        /// </summary>
        private mbbDeviceServices mbbDevServ;

        /// <summary>
        /// Stores vendor specific Device Services class
        /// </summary>
        private mbbVendorSpecificDevServices mbbVendSpecDevServ;

        /// <summary>
        /// Specifies which device service channel to work with.
        /// </summary>
        private DeviceServiceChannel channel;

        /// <summary>
        /// Constructor for Device Services manager. Takes reference to parent manager and caches it a local member variable
        /// </summary>
        /// <param name="mbbManager">parent manager that holds the reference</param>
        public MbbDevServicesManager(MbbManager mbbManager)
        {
            this.mbbManager = mbbManager;
        }

        /// <summary>
        /// Function to initialize the manager with base DeviceServices class
        /// </summary>
        /// <param name="mbbDevServ"></param>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public bool InitDevServ(mbbDeviceServices mbbDevServ, String deviceId)
        {
            // The service is stored before Init, so it stays assigned even when Init fails.
            this.mbbDevServ = mbbDevServ;
            MbnHelperLogger.Log(TraceLevel.Info, "InitDevServ:Input parameter deviceId = {0}", deviceId);
            IList<MBN_DEVICE_SERVICE>mbnDevServs;
            try
            {
                // Failure is detected only through an exception, and the channel is left
                // unchanged.
                mbbDevServ.Init(deviceId, out mbnDevServs);
            }
            catch (System.Exception error)
            {
                MbnHelperLogger.Log(TraceLevel.Info, error.ToString());
                return false;
            }

            MbnHelperLogger.Log(TraceLevel.Info, "InitDevServ: passed mbbDevServ.init");
            this.SaveDevServices(mbnDevServs);
            // The channel is set last, after the services are saved; every API below dispatches on
            // it.
            this.channel = DeviceServiceChannel.IMbnDevServ;
            return true;
        }

        /// <summary>
        /// Function to initialize the manager with vendor specific Device Services class
        /// </summary>
        /// <param name="mbbVendSpecDevServ"></param>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public bool InitVendSpecDevServ(mbbVendorSpecificDevServices mbbVendSpecDevServ, String deviceId)
        {
            this.mbbVendSpecDevServ = mbbVendSpecDevServ;
            MbnHelperLogger.Log(TraceLevel.Info, "InitVendSpecDevServ:Input parameter deviceId = {0}", deviceId);
            IList<MBN_DEVICE_SERVICE> mbnDevServs;
            try
            {
                // The vendor Init never throws, so this path always succeeds with an empty list.
                mbbVendSpecDevServ.Init(deviceId, out mbnDevServs);
            }
            catch (System.Exception error)
            {
                MbnHelperLogger.Log(TraceLevel.Info, error.ToString());
                return false;               
            }

            this.SaveDevServices(mbnDevServs);
            this.channel = DeviceServiceChannel.IMbnVendSpec;
            return true;
        }

        #region device service APIs
        //
        // DeviceService APIs are now asynchronous and the return value indicate the status of API call rather than actual
        // result of device service APIs invovled. To get device feedback, client application need to register to DeviceService (base class), 
        // or VendorSpecific (derived class of DeviceService) event interface to get event notification
        //

        /// <summary>
        /// Performs read phonebook asynchronous call to device services
        /// </summary>
        /// <param name="deviceId">Device ID</param>
        /// <returns>Index returned by the device services</returns>
        internal int ReadPhonebook(string deviceId)
        {
            uint res = 0;
            // Any channel other than IMbnDevServ, including the default value before
            // initialisation, goes to the vendor object, which may still be null.
            if (this.channel == DeviceServiceChannel.IMbnDevServ)
            {
                res = this.mbbDevServ.ReadPhonebook(deviceId);
            }
            else
            {
                res = this.mbbVendSpecDevServ.ReadPhonebook(deviceId);
            }

            MbnHelperLogger.Log(TraceLevel.Info, "MbbDevServicesManager.ReadPhonebook returns " + res.ToString());
            // Values above int.MaxValue wrap to negative in the cast.
            return (int)res;
        }

        /// <summary>
        /// Performs write phonebook asynchronous call to device services
        /// </summary>
        /// <param name="deviceId">Device ID</param>
        /// <param name="entries">PbEntries to write</param>
        internal void WritePbEntries(String deviceId, List<PbEntry> entries)
        {
            if (this.channel == DeviceServiceChannel.IMbnDevServ)
            {
                this.mbbDevServ.WritePhonebookEntries(deviceId, entries);
            }
            else
            {
                this.mbbVendSpecDevServ.WritePhonebookEntries(deviceId, entries);
            }
        }

        /// <summary>
        /// Performs delete phonebook asynchronous call to device services
        /// </summary>
        /// <param name="deviceId">Device ID</param>
        /// <param name="entries">Entries to delete from device</param>
        internal void DeletePbEntries(String deviceId, List<PbEntry> entries)
        {
            if (this.channel == DeviceServiceChannel.IMbnDevServ)
            {
                this.mbbDevServ.DeletePhonebookEntries(deviceId, entries);
            }
            else
            {
                this.mbbVendSpecDevServ.DeletePhonebookEntries(deviceId, entries);
            }
        }
        #endregion

        #region Local Support Functions

        private int ExtractReqId(string logs)
        {
            if (string.IsNullOrEmpty(logs))
            {
                MbnHelperLogger.Log(TraceLevel.Info, "ExtractReqId:logs is empty");
                return 0;
            }

            // The request ID is the last '&'-separated field, for example "x&y&42" gives 42. Parse
            // failure or empty input gives 0.
            string[] logParts = logs.Split('&');
            int reqId;
            try
            {
                reqId = int.Parse(logParts[logParts.Length - 1]);
            }
            catch (Exception)
            {
                MbnHelperLogger.Log(TraceLevel.Info, "ExtractReqId:Did not get an int from logParts last element");
                return 0;
            }

            MbnHelperLogger.Log(TraceLevel.Info, "ExtractReqId:reqId=" + reqId);
            return reqId;
        }

        private void SaveDevServices(IList<MBN_DEVICE_SERVICE> devServices)
        {
            MbnHelperLogger.Log(TraceLevel.Info, "SaveDevSErvices: devServices=" + ((null == devServices) ? "NULL" : "NOT NULL"));
            // A null or empty list leaves the current device's services unchanged.
            if ((devServices != null) && (devServices.Count > 0))
            {
                MbnHelperLogger.Log(TraceLevel.Info, "devServices.Count=" + devServices.Count.ToString());
                List<MBN_DEVICE_SERVICE> lstDeviceServices = new List<MBN_DEVICE_SERVICE>();
                lstDeviceServices = devServices.ToList();
                foreach (MBN_DEVICE_SERVICE ds in lstDeviceServices)
                {
                    // A nonzero flag counts as supported.
                    MbbDeviceService mbbDevServ = new MbbDeviceService(ds.DeviceServiceID);
                    mbbDevServ.DataReadSupported = (ds.dataReadSupported == 0 ? false : true);
                    mbbDevServ.DataWriteSupported = (ds.dataWriteSupported == 0 ? false : true);
                    // Each call adds to the current device without clearing first, so calling Init
                    // again can add duplicates.
                    this.mbbManager.CurrentDevice.AddDeviceService(mbbDevServ);
                }
            }
        }
        #endregion
    }
}
