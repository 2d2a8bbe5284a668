/*
 * Wraps a mobile broadband device-services object so callers can read, write and delete phonebook
 * entries, and turns the device's asynchronous replies into the static OnReadEntries,
 * OnWriteEntries and OnDeleteEntries events. Requests go out through devServManager and return at
 * once; the replies arrive on the handlers that the constructor subscribes. Each handler builds a
 * JalnetiaRequestResult and raises its event through DelegateHandler.AsyncInvoke. Between request
 * and reply, a write or delete keeps the caller's list in pbWriteList or pbDeleteList, so one
 * pending request of each kind is tracked at a time. The configuration handler parses the storage
 * limits into simStorage and PhonebookData, and DeletePhonebookEntries bounds its indices with
 * simStorage. Dispose sets a flag that makes every handler return early.
 */
namespace Galrotro.Jalnetia.Mbnsdk
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Galrotro.Jalnetia.Contracts;

    using MbnHelper;

    internal partial class DevServWrapper : IDisposable
    {
        /// <summary>
        /// Set only by Dispose; each event handler checks it first and returns, so replies that
        /// arrive after disposal raise no events.
        /// </summary>
        private bool m_disposed = false;
        private MbbDevServicesManager devServManager;
        private mbbDeviceServices devServices;
           private mbbVendorSpecificDevServices vendSpecDevServices;
        private MbnCallsManager mbnCallsManager;
        /// <summary>
        /// True only when the Windows 8.1-or-higher path's InitDevServ succeeded; ReadEntries,
        /// WritePhonebookEntries and DeletePhonebookEntries do nothing while it is false.
        /// </summary>
        private bool devServInitialised;
           private bool vendorSpecificInitialised;
           private JalnetiaPhonebookData phonebookData;
        /// <summary>
        /// Guards the replacement of phonebookData in the configuration handler.
        /// </summary>
        private object locks;
        /// <summary>
        /// Holds the last SIM limits from the configuration handler, and until one arrives a
        /// freshly constructed instance; DeletePhonebookEntries derives its index bound from it.
        /// </summary>
        JalnetiaPhonebookStorageDetails simStorage = new JalnetiaPhonebookStorageDetails();

        /// <summary>
        /// Chooses the device API by OS version. Windows 8.1 or higher initialises devServices and
        /// subscribes the four handlers. Windows 7 initialises only the vendor-specific object and
        /// subscribes no handlers. Any other version sets up neither, so both initialised flags
        /// stay false.
        /// </summary>
        public DevServWrapper(MbbDevServicesManager devServManager,string deviceId)
        {
            phonebookData = null ;
            devServInitialised = false;
            vendorSpecificInitialised = false;
            this.devServManager = devServManager;
            mbnCallsManager = MbnCallsManager.GetObject();

            locks = new object();
            if (MbnUtilities.IsWin8PointOneOrHigher())
            {
                MbnHelperLogger.Log(TraceLevel.Info, "About to call InitDevServ for IMbnDeviceServices");
                devServices = mbbDeviceServices.GetObject();
                devServInitialised = this.devServManager.InitDevServ(devServices, deviceId);


               
                // The handlers are attached even when InitDevServ returned false; Dispose detaches
                // these same four.
                devServices.MbnReadEntriesEvent += mbbReadEntriesEventHandler;
                    devServices.MbnWriteEntriesEvent += mbbWriteEntriesEventHandler;
                    devServices.MbnDeleteEntriesEvent += mbbDeleteEntriesEventHandler;
                devServices.MbnPhonebookConfigEvent += mbbPhonebookConfigEventHandler;

                // The pending lists are created only on this path, and the write and delete
                // handlers replace them after each reply.
                pbDeleteList = new List<IJalnetiaPhonebookEntry>();
                pbWriteList = new List<IJalnetiaPhonebookEntry>();

                   MbnHelperLogger.Log(TraceLevel.Info, "About to exit from DevServWrapper constructor");
            }
            else if (MbnUtilities.IsWin7())
            {

                MbnHelperLogger.Log(TraceLevel.Info, "About to call InitDevServ for IMbnVendorSpecific ");
                vendSpecDevServices = mbbVendorSpecificDevServices.GetObject();
                vendorSpecificInitialised = this.devServManager.InitVendSpecDevServ(vendSpecDevServices, deviceId);
            }
        }

        internal bool DevServInitialised { get { return devServInitialised; } }

           /// <summary>
           /// Null until the first phonebook configuration event has been handled.
           /// </summary>
           internal JalnetiaPhonebookData PhonebookData
           {
               get
               {
                   JalnetiaLogger.Log(TraceLevel.Info, "Returning DevServWrapper.PhonebookData;{0}", (phonebookData ==null)?"NULL":phonebookData.ToString());
                   return phonebookData;
               }

           }

           /// <summary>
           /// Asks the device for its phonebook limits; the answer arrives later through
           /// mbbPhonebookConfigEventHandler, which fills PhonebookData and simStorage. It uses
           /// devServices, which only the Windows 8.1-or-higher constructor path sets.
           /// </summary>
           internal void GetPbConfigInfo()
           {
               devServices.GetPhonebookConfigurationInfo();
           }

        /// <summary>
        /// Only deviceId and state are used: the whole phonebook is requested, and state is
        /// registered in MbnCallsManager under the returned request id so
        /// mbbReadEntriesEventHandler can hand it back as result.State.
        /// </summary>
        internal void ReadEntries(string deviceId,JalnetiaPhonebookStorage storage, int from, int to,object state)
        {
            if (devServInitialised)
            {
                JalnetiaLogger.Log(TraceLevel.Info, "DevServWrapper.ReadEntries:devServInitialised==true");
                int request = devServManager.ReadPhonebook(deviceId);
                mbnCallsManager.mbnCall(request,MbnCallsManager.RequestName.Unknown, state);
            }
        }

        /// <summary>
        /// Sends the entries to the device and returns without waiting; the outcome comes later
        /// through mbbWriteEntriesEventHandler and OnWriteEntries. Any exception, including one
        /// from the cast below, is logged and swallowed, so the caller then gets neither an error
        /// nor an event.
        /// </summary>
        internal void WritePhonebookEntries(string deviceId, IList<IJalnetiaPhonebookEntry> entries,object state)
        {
            try
            {
                if (devServInitialised)
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "DevServWrapper:start WritePhonebookEntries");

                    if (entries == null || entries.Count == 0)
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "Can't proceed with null entries list");
                        return;
                    }

                    // The caller's list itself is kept so the write handler can report it back;
                    // entries must be a List<IJalnetiaPhonebookEntry> for this cast to succeed,
                    // and a second write before the reply replaces it.
                    this.pbWriteList = (List<IJalnetiaPhonebookEntry>)entries;
                    JalnetiaLogger.Log(TraceLevel.Info, "WritePhonebookEntries:Total entries Count="+entries.Count.ToString());
                    List<PbEntry> pbEntries = new List<PbEntry>();
                    PbEntry temp = new PbEntry(0, string.Empty, string.Empty);
                    foreach (IJalnetiaPhonebookEntry entry in entries)
                    {
                        // IndexOf serves only the log line and finds the first equal entry, so
                        // duplicate entries log the same position.
                        int position = entries.IndexOf(entry);
                        JalnetiaLogger.Log(TraceLevel.Info, "JalnetiaPhonebookEntry:index=" + entry.Index.ToString() + ";phone len=" + entry.Phone.Length.ToString() + ";name len=" + entry.Name.Length.ToString()+";position="+position.ToString());
                        temp.Name = entry.Name;
                        temp.PhoneNumber = entry.Phone;
                        temp.Index = (uint)entry.Index;
                        pbEntries.Add(temp);
                    }
                    MbnHelperLogger.Log(TraceLevel.Info, "PbEntries.Count={0}", pbEntries.Count.ToString());
                    devServManager.WritePbEntries(deviceId, pbEntries);
                }
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Info, ex.ToString());
            }
        }

        /// <summary>
        /// Works like WritePhonebookEntries, but first checks each index against the SIM size from
        /// the last configuration event; the result comes through mbbDeleteEntriesEventHandler and
        /// OnDeleteEntries.
        /// </summary>
        internal void DeletePhonebookEntries(string deviceId, IList<IJalnetiaPhonebookEntry> entries,object state)
        {
            try
            {

                if (devServInitialised)
                {
                    JalnetiaLogger.Log(TraceLevel.Info, "DevServWrapper:Calling DeletePhonebookEntries");

                    if (entries == null || entries.Count == 0)
                    {
                        JalnetiaLogger.Log(TraceLevel.Info, "Can't proceed with null entries list");
                        return;
                    }

                    this.pbDeleteList = (List<IJalnetiaPhonebookEntry>)entries;
                    JalnetiaLogger.Log(TraceLevel.Info, "DeletePhonebookEntries:Count="+entries.Count.ToString());
                    List<PbEntry> pbEntries = new List<PbEntry>();
                    PbEntry temp = new PbEntry(0, string.Empty, string.Empty);
                    //FreeEntriesCapacity + Number of stored entries
                    int totalEntries = this.simStorage.FreeEntriesCapacity + this.simStorage.NumberEntriesUsed;
                    MbnHelperLogger.Log(TraceLevel.Info, "TotalSpace=" + totalEntries.ToString());

                    foreach (IJalnetiaPhonebookEntry entry in entries)
                    {
                        // Example: with 240 free and 10 used the bound is 250, so index 250 passes
                        // and 251 stops the loop. When the total is 0, only negative indices are
                        // rejected. The loop breaks rather than skipping, so entries before the
                        // bad one are still sent and all later ones are dropped.
                        if (entry.Index < 0 || (totalEntries > 0 && entry.Index > totalEntries))
                        {
                            JalnetiaLogger.Log(TraceLevel.Info, "Can't proceed with invalid index");
                            break;
                        }
                        int position = entries.IndexOf(entry);
                        JalnetiaLogger.Log(TraceLevel.Info, "JalnetiaPhonebookEntry:index=" + entry.Index.ToString() + ";phone len=" + entry.Phone.Length.ToString() + ";name len=" + entry.Name.Length.ToString()+";position="+position.ToString());
                        temp.Name = entry.Name;
                        temp.PhoneNumber = entry.Phone;
                        temp.Index = (uint)entry.Index;
                        pbEntries.Add(temp);
                    }

                    MbnHelperLogger.Log(TraceLevel.Info, "About to call devServManager.DeletePbEntries: {0} entries", pbEntries.Count.ToString());
                    
                    // If the very first entry is invalid, pbEntries is empty and DeletePbEntries
                    // is still called with it.
                    devServManager.DeletePbEntries(deviceId, pbEntries);
                }
            }
            catch (Exception ex)
            {
                MbnHelperLogger.Log(TraceLevel.Info, ex.ToString());
            }
        }

        #region "EventHandlerCallbacks"
        /// <summary>
        /// Converts the device's entries to JalnetiaPhonebookEntry objects and raises OnReadEntries
        /// asynchronously. Status 0 maps to JalnetiaError.None and any other status to Internal;
        /// without EventExArgs, result keeps its default State and Error.
        /// </summary>
        private void mbbReadEntriesEventHandler(MbnDeviceServicesEventArgs args)
        {
            using (new MbnTracer())
            {
                if (m_disposed) { return; }
                JalnetiaLogger.Log(TraceLevel.Info, "Mbn ReadEntriesEventHandler###");
                JalnetiaRequestResult result = new JalnetiaRequestResult();
                if (args.EventExArgs != null)
                {
                    // Recovers the state that ReadEntries registered through mbnCall under this
                    // request id.
                    result.State = mbnCallsManager.mbnCallback((int)args.EventExArgs.RequestId, MbnCallsManager.RequestName.Unknown);
                    result.Error = args.EventExArgs.Status == 0 ? JalnetiaError.None : JalnetiaError.Internal;
                }
                List<IJalnetiaPhonebookEntry> pbList = new List<IJalnetiaPhonebookEntry>();
                MbnHelperLogger.Log(TraceLevel.Info, "mbbReadEntriesEventHandler:args.Entries is " + ((args.Entries == null) ? "NULL" : "NOT NULL"));
                // A null entry list is reported as zero entries.
                MbnHelperLogger.Log(TraceLevel.Info, "mbbReadEntriesEventHandler:" + ((args.Entries == null) ? 0 : args.Entries.Count) + " entries from mbbDeviceServicesEventHandler");
                // Empty phonebook
                if (args.Entries == null || args.Entries.Count == 0)
                {
                    MbnHelperLogger.Log(TraceLevel.Info, "JALNETIA OUT: OnReadEntries (0)");
                    // An empty or missing phonebook still raises the event, with an empty list
                    // rather than null.
                    DelegateHandler.AsyncInvoke<IList<IJalnetiaPhonebookEntry>>(OnReadEntries, pbList, result);
                    return;
                }
                foreach (PbEntry entry in args.Entries)
                {
                    JalnetiaPhonebookEntry jalnetiaEntry = new JalnetiaPhonebookEntry();
                    // PbEntry indices are unsigned and are cast to int for the contract type.
                    jalnetiaEntry.Index = (int)entry.Index;
                    jalnetiaEntry.Phone = entry.PhoneNumber;
                    jalnetiaEntry.Name = entry.Name;
                    pbList.Add(jalnetiaEntry);
                }

                JalnetiaLogger.Log(TraceLevel.Info, "{0} JalnetiaPhonebook entries in pbList", pbList.Count.ToString());

                MbnHelperLogger.Log(TraceLevel.Info, "JALNETIA OUT: OnReadEntries");
                DelegateHandler.AsyncInvoke<IList<IJalnetiaPhonebookEntry>>(OnReadEntries, pbList, result);
            }
        }

        /// <summary>
        /// On success, reports the list saved by WritePhonebookEntries; on any error it reports
        /// null. It then resets the pending list. The reply is not matched to a particular list, so
        /// it reports whatever list is pending at that moment.
        /// </summary>
        private void mbbWriteEntriesEventHandler(MbnDeviceServicesEventArgs args)
        {
            using (new MbnTracer())
            {
                if (m_disposed) { return; }
                JalnetiaLogger.Log(TraceLevel.Info, "Mbn WriteEntriesEventHandler");
                JalnetiaRequestResult result = new JalnetiaRequestResult();
                if (args.EventExArgs != null)
                {
                    result.State = mbnCallsManager.mbnCallback((int)args.EventExArgs.RequestId, MbnCallsManager.RequestName.Unknown);
                    result.Error = args.EventExArgs.Status == 0 ? JalnetiaError.None : JalnetiaError.Internal;
                }
                List<IJalnetiaPhonebookEntry> pbList = new List<IJalnetiaPhonebookEntry>();
                    pbList = this.pbWriteList;
                 // On success, listeners receive the same list object that the caller passed to
                 // WritePhonebookEntries.
                 if (result.Error == JalnetiaError.None)
                {
                    DelegateHandler.AsyncInvoke<IList<IJalnetiaPhonebookEntry>>(OnWriteEntries, pbList, result);
                }
                else
                {
                    DelegateHandler.AsyncInvoke<IList<IJalnetiaPhonebookEntry>>(OnWriteEntries, null, result);
                }
                    // A new list replaces the stored one, leaving the reported list intact
                    // for listeners since the event runs asynchronously.
                    this.pbWriteList = new List<IJalnetiaPhonebookEntry>();
            }
        }

        /// <summary>
        /// Follows the same flow as the write handler, using pbDeleteList and OnDeleteEntries.
        /// </summary>
        private void mbbDeleteEntriesEventHandler(MbnDeviceServicesEventArgs args)
        {
            using (new MbnTracer())
            {
                if (m_disposed) { return; }
                JalnetiaLogger.Log(TraceLevel.Info, "Mbn DeleteEntriesEventHandler (!!!)");
                JalnetiaRequestResult result = new JalnetiaRequestResult();
                if (args.EventExArgs != null)
                {
                    result.State = mbnCallsManager.mbnCallback((int)args.EventExArgs.RequestId, MbnCallsManager.RequestName.Unknown);
                    result.Error = args.EventExArgs.Status == 0 ? JalnetiaError.None : JalnetiaError.Internal;
                }
                List<IJalnetiaPhonebookEntry> pbList = new List<IJalnetiaPhonebookEntry>();
                    pbList = this.pbDeleteList;
                    if( result.Error == JalnetiaError.None)
                    {
                        DelegateHandler.AsyncInvoke<IList<IJalnetiaPhonebookEntry>>(OnDeleteEntries, pbList, result);
                    }
                    else
                    {
                        DelegateHandler.AsyncInvoke<IList<IJalnetiaPhonebookEntry>>(OnDeleteEntries, null, result);
                    }
                    // Replaces the stored list after the asynchronous event has been queued.
                    this.pbDeleteList = new List<IJalnetiaPhonebookEntry>();
            }
        }

           /// <summary>
           /// Parses the device's limits, given as four '+'-separated integers: total entries, used
           /// entries, maximum number length and maximum name length. Example: "250+10+20+14" gives
           /// 240 free, 10 used, number length 20 and name length 14.
           /// </summary>
           private void mbbPhonebookConfigEventHandler(string mbimConfigInfo)
           {

               if (m_disposed) { return; }

               JalnetiaPhonebookStorageDetails pbStorageCard = new JalnetiaPhonebookStorageDetails();
               JalnetiaPhonebookStorageDetails pbStorageSim = new JalnetiaPhonebookStorageDetails();

               pbStorageCard.StorageType = JalnetiaPhonebookStorage.Sim;
               pbStorageSim.StorageType = JalnetiaPhonebookStorage.Sim;

               // With any field count other than four, including the single field that an empty
               // string yields, every limit keeps its default.
               string[] config_info = mbimConfigInfo.Split('+');
              
               JalnetiaLogger.Log(TraceLevel.Info, "mbbPhonebookConfigEventHandler:{0} parameters", config_info.Length.ToString());
               if (config_info.Length == 4)
               {
                   int totalEntries = 0;
                   int usedEntries = 0;
                   // Total and used are parsed in one try block, so a bad value in either one
                   // resets both to 0.
                   try
                   {
                        totalEntries = int.Parse(config_info[0]);
                       usedEntries = int.Parse(config_info[1]);
                   }
                   catch (Exception ex)
                   {
                       JalnetiaLogger.Log(TraceLevel.Info, "Failed to get total or used entries;"+ex.ToString());
                       totalEntries = 0;
                       usedEntries = 0;
                   }
                   JalnetiaLogger.Log(TraceLevel.Info, " totalEntries={0},usedEntries={1}",totalEntries.ToString(),usedEntries.ToString());
                   // When used exceeds total, FreeEntriesCapacity keeps its default instead of
                   // going negative.
                   if (totalEntries >= usedEntries)
                   {
                       pbStorageCard.FreeEntriesCapacity = (totalEntries - usedEntries);
                       pbStorageSim.FreeEntriesCapacity = (totalEntries - usedEntries);
                   }
                   pbStorageCard.NumberEntriesUsed = usedEntries;
                   pbStorageSim.NumberEntriesUsed = usedEntries;
                   // A parse failure here leaves 0 for this field alone; the other fields are
                   // unaffected.
                   int maxNumberLen = 0;
                   try
                   {
                       maxNumberLen = int.Parse(config_info[2]);
                   }
                   catch (Exception ex)
                   {
                       JalnetiaLogger.Log(TraceLevel.Info, "Failed to get max number length:" + ex.ToString());
                   }
                   pbStorageCard.MaxEntryNumberLength = maxNumberLen;
                   pbStorageSim.MaxEntryNumberLength = maxNumberLen;

                   int maxNameLen = 0;
                   try
                   {
                       maxNameLen = int.Parse(config_info[3]);
                      
                   }
                   catch (Exception ex)
                   {
                       JalnetiaLogger.Log(TraceLevel.Info, "Failed to get max name length:" + ex.ToString());
                   }
                   pbStorageCard.MaxEntryNameLength = maxNameLen;
                   pbStorageSim.MaxEntryNameLength = maxNameLen;


               }

               JalnetiaLogger.Log(TraceLevel.Info, pbStorageCard.ToString());
               JalnetiaLogger.Log(TraceLevel.Info, pbStorageSim.ToString());
              
               // Both details objects carry identical values, and both are typed Sim.
               List< IJalnetiaPhonebookStorageDetails> storageDetails = new List<IJalnetiaPhonebookStorageDetails>();
               storageDetails.Add(pbStorageCard);
               storageDetails.Add(pbStorageSim);
               //Only supports SIM storage
               simStorage = pbStorageSim;
               lock (locks)
               {
                   // PhonebookSupportsUnicode and SupportedStorage are fixed values, not read from
                   // the device.
                   phonebookData = new JalnetiaPhonebookData();
                   phonebookData.PhonebookSupportsUnicode = true;
                   phonebookData.SupportedStorage = JalnetiaPhonebookStorage.Sim;
                   phonebookData.StorageDetails = storageDetails;
                   JalnetiaLogger.Log(TraceLevel.Info, "Set DevServ PhonebookData");
               }
           }

        #endregion

        /// <summary>
        /// Only the first call has an effect. It sets m_disposed before detaching, so replies
        /// delivered from then on return early. Removing a newly created delegate works because
        /// delegates with the same target and method compare equal. On the Windows 7 path
        /// devServices is null, so nothing is detached.
        /// </summary>
        public void Dispose()
        {
            if (!m_disposed)
            {
                m_disposed = true;

                if (devServices != null)
                {
                    devServices.MbnReadEntriesEvent -= new Action<MbnDeviceServicesEventArgs>(mbbReadEntriesEventHandler);
                    devServices.MbnWriteEntriesEvent -= new Action<MbnDeviceServicesEventArgs>(mbbWriteEntriesEventHandler);
                    devServices.MbnDeleteEntriesEvent -= new Action<MbnDeviceServicesEventArgs>(mbbDeleteEntriesEventHandler);
                    devServices.MbnPhonebookConfigEvent -= new Action<string>(mbbPhonebookConfigEventHandler);
                }
            }
        }
    }
}
