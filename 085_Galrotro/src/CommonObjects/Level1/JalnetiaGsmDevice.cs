/*
 * Exposes a Level0 GsmDevice snapshot through the IJalnetiaGsmDevice contract. Status, radio and
 * operator properties read whichever snapshot the last Update stored. Sim, Network, SmsHandler and
 * the other sub-objects are fetched from the parent SdkHandling on every read, with this instance
 * passed as the key. Commands such as Connect or SelectOperator forward to the parent with the
 * caller's state object and return nothing. Their outcomes arrive through the internal Trigger
 * methods, which raise the matching public events via DelegateHandler.AsyncInvoke, while profile
 * notifications are routed to the JalnetiaProfiles object instead.
 */
using System;
using System.Collections.Generic;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level1
{
  internal class JalnetiaGsmDevice : IJalnetiaGsmDevice
  {
    /// <summary>
    /// Every command and sub-object lookup passes this instance to the parent, so the parent can
    /// tell which device a call concerns.
    /// </summary>
    private readonly SdkHandling parent;
    /// <summary>
    /// Created once and then overwritten field by field on each Update, so the object handed out by
    /// Description stays the same instance and shows the newest identity values.
    /// </summary>
    private readonly CommonObjects.Level0.DeviceDescription deviceDescription;
    private readonly JalnetiaProfiles jalnetiaProfiles;
    /// <summary>
    /// The only field that is replaced after construction; the property getters read whatever
    /// snapshot is stored here at the moment of the read.
    /// </summary>
    private CommonObjects.Level0.GsmDevice gsmDevice;

    /// <summary>
    /// A null argument throws before anything is assigned, so a rejected call leaves the previous
    /// snapshot and description in place.
    /// </summary>
    internal void Update(CommonObjects.Level0.GsmDevice gsmDevice)
    {
      if (gsmDevice == null)
      {
        throw new ArgumentNullException("gsmDevice");
      }
      this.gsmDevice = gsmDevice;
      deviceDescription.DeviceInstanceId = this.gsmDevice.DeviceInstanceId;
      deviceDescription.FriendlyName = this.gsmDevice.FriendlyName;
      deviceDescription.Imei = this.gsmDevice.Imei;
      deviceDescription.Manufacturer = this.gsmDevice.Manufacturer;
      deviceDescription.Model = this.gsmDevice.Model;
      // The profiles object is updated last, after the snapshot and description are already
      // replaced; if it throws, those earlier changes stay.
      jalnetiaProfiles.Update(gsmDevice);
    }

    public JalnetiaOperatorSelectionMode OperatorSelectionMode
    {
      get { return gsmDevice.OperatorSelectionMode; }
    }

    public JalnetiaRadioAccessPreference SupportedRadioAccessPreferences
    {
      get { return gsmDevice.SupportedRadioAccessPreferences; }
    }

    public JalnetiaRadioAccessPreference SelectedRadioAccessPreference
    {
      get { return gsmDevice.SelectedRadioAccessPreference; }
    }

    public IJalnetiaSim Sim
    {
      // Not cached here: each read asks the parent again, so two reads may return different
      // objects if the parent's answer changes.
      get { return parent.DeviceGetSim(this); }
    }

    public IJalnetiaPhonebook Phonebook
    {
      get { return parent.DeviceGetPhonebook(this); }
    }

    /// <summary>
    /// Returns at once; the result is reported later through OnSelectedRadioAccessPreference when
    /// TriggerOnSelectedRadioAccessPreference is called.
    /// </summary>
    public void SetSelectedRadioAccessPreference(JalnetiaRadioAccessPreference ratPreference, object state)
    {
      parent.DeviceSetSelectedRadioAccessPreference(this, ratPreference, state);
    }

    public void SelectOperator(JalnetiaOperatorSelectionMode mode, string plmn, object state)
    {
      parent.DeviceSelectOperator(this, mode, plmn, state);
    }

    internal void TriggerOnSelectedRadioAccessPreference(JalnetiaRadioAccessPreference radioAccessPreference, IJalnetiaRequestResult result)
    {
      // The event's delegate value is read when this call is made, so a handler added afterwards
      // does not receive this notification.
      DelegateHandler.AsyncInvoke(OnSelectedRadioAccessPreference, radioAccessPreference, result);
    }

    public event JalnetiaActionWithResult<JalnetiaRadioAccessPreference> OnSelectedRadioAccessPreference;

    internal void TriggerOnSelectOperator(IJalnetiaRequestResult result)
    {
      DelegateHandler.AsyncInvoke(OnOperatorSelection, result);
    }

    public event Action<IJalnetiaRequestResult> OnOperatorSelection;

    internal void TriggerOnSim(IJalnetiaSim sim)
    {
      DelegateHandler.AsyncInvoke(OnSim, sim);
    }

    public event Action<IJalnetiaSim> OnSim;

    internal void TriggerOnPhonebook(IJalnetiaPhonebook phonebook)
    {
      DelegateHandler.AsyncInvoke(OnPhonebook, phonebook);
    }

    public event Action<IJalnetiaPhonebook> OnPhonebook;

    public IJalnetiaDeviceDescription Description
    {
      get { return deviceDescription; }
    }

    /// <summary>
    /// Reflects the snapshot from the last Update, not a live query, so it can lag behind the
    /// hardware until the next Update.
    /// </summary>
    public JalnetiaDeviceStatus Status
    {
      get { return gsmDevice.Status; }
    }

    public JalnetiaNetworkRegistrationStatus NetworkRegistrationStatus
    {
      get { return gsmDevice.NetworkRegistrationStatus; }
    }

    public JalnetiaDeviceConnectivity ConnectivityType
    {
      get { return gsmDevice.ConnectivityType; }
    }

    /// <summary>
    /// Built fresh on each read from two flags, so the list holds zero, one or two entries and
    /// edits to it never reach the device. With both flags set it lists IJalnetiaDevice.Connect, then
    /// IJalnetiaSim.EnterPuk.
    /// </summary>
    public IList<IJalnetiaFunctionDescription> ElevatedRightsRequired
    {
      get
      {
        var returnValue = new List<IJalnetiaFunctionDescription>();

        if (gsmDevice.ElevatedRightsForConnecting)
        {
          var connectDescription = new JalnetiaFunctionDescription(typeof(IJalnetiaDevice), "Connect");
          returnValue.Add(connectDescription);
        }
        if (gsmDevice.ElevatedRightsForEnteringPuk)
        {
          var enterPukDescription = new JalnetiaFunctionDescription(typeof(IJalnetiaSim), "EnterPuk");
          returnValue.Add(enterPukDescription);
        }
        return returnValue;
      }
    }

    public IList<IJalnetiaDriverInfo> DriverInfoList
    {
      get
      {
        // A new list is filled on each read, so callers get a copy and adding or removing entries
        // never changes the snapshot's Drivers collection.
        var list = new List<IJalnetiaDriverInfo>();
        foreach (var driver in gsmDevice.Drivers)
        {
          list.Add(driver);
        }
        return list;
      }
    }

    public string FirmwareVersion
    {
      get { return gsmDevice.FirmwareVersion; }
    }

    public IJalnetiaNetwork Network
    {
      get { return parent.DeviceGetNetwork(this); }
    }

    public IJalnetiaSmsHandler SmsHandler
    {
      get { return parent.DeviceGetSmsHandler(this); }
    }

    public IJalnetiaAtCommands AtPassThrough
    {
      get { return parent.DeviceGetAtPassThrough(this); }
    }

    public IJalnetiaUssdCommands UssdPassThrough
    {
      get { return parent.DeviceGetUssdPassThrough(this); }
    }

    public IJalnetiaLocation Location
    {
      get { return parent.DeviceGetLocation(this); }
    }

    public IJalnetiaProfiles ConnectionProfiles
    {
      get { return jalnetiaProfiles; }
    }

    /// <summary>
    /// The three Connect overloads differ only in what they pass on: nothing, an APN string, or a
    /// profile; each outcome arrives through OnConnect.
    /// </summary>
    public void Connect(object state)
    {
      parent.DeviceConnect(this, state);
    }

    public void Connect(string apn, object state)
    {
      parent.DeviceConnect(this, apn, state);
    }

    public void Connect(IJalnetiaProfile profile, object state)
    {
      parent.DeviceConnect(this, profile, state);
    }

    public void Disconnect(object state)
    {
      parent.DeviceDisconnect(this, state);
    }

    public void SetSoftwareEnabled(bool enable, object state)
    {
      parent.DeviceSetSoftwareEnabled(this, enable, state);
    }

    /// <summary>
    /// The found networks come back as the list argument of OnQueryAvailableNetworks, together with
    /// the request result.
    /// </summary>
    public void QueryAvailableNetworks(object state)
    {
      parent.DeviceQueryAvailableNetworks(this, state);
    }

    internal void TriggerOnConnect(IJalnetiaRequestResult result)
    {
      DelegateHandler.AsyncInvoke(OnConnect, result);
    }

    public event Action<IJalnetiaRequestResult> OnConnect;

    internal void TriggerOnDisconnect(IJalnetiaRequestResult result)
    {
      DelegateHandler.AsyncInvoke(OnDisconnect, result);
    }

    public event Action<IJalnetiaRequestResult> OnDisconnect;

    internal void TriggerOnSetSoftwareEnabled(IJalnetiaRequestResult result)
    {
      DelegateHandler.AsyncInvoke(OnSetSoftwareEnabled, result);
    }

    public event Action<IJalnetiaRequestResult> OnSetSoftwareEnabled;

    internal void TriggerOnQueryAvailableNetworks(IList<IJalnetiaNetworkDescription> networkList, IJalnetiaRequestResult result)
    {
      DelegateHandler.AsyncInvoke(OnQueryAvailableNetworks, networkList, result);
    }

    public event JalnetiaActionWithResult<IList<IJalnetiaNetworkDescription>> OnQueryAvailableNetworks;

    internal void TriggerOnNetwork(IJalnetiaNetwork network)
    {
      DelegateHandler.AsyncInvoke(OnNetwork, network);
    }

    public event Action<IJalnetiaNetwork> OnNetwork;

    internal void TriggerOnStatusChange(JalnetiaDeviceStatus deviceStatus)
    {
      DelegateHandler.AsyncInvoke(OnStatusChange, deviceStatus);
    }

    public event Action<JalnetiaDeviceStatus> OnStatusChange;

    internal void TriggerOnNetworkRegistrationStatus(JalnetiaNetworkRegistrationStatus networkRegistrationStatus)
    {
      DelegateHandler.AsyncInvoke(OnNetworkRegistrationStatus, networkRegistrationStatus);
    }

    public event Action<JalnetiaNetworkRegistrationStatus> OnNetworkRegistrationStatus;

    /// <summary>
    /// Profile notifications do not use this class's events; they go to the profiles object with
    /// the list and ticks passed on unchanged.
    /// </summary>
    internal void TriggerOnAvailableProfiles(IList<IJalnetiaProfile> availableProfiles, long ticks)
    {
      jalnetiaProfiles.TriggerOnAvailable(availableProfiles, ticks);
    }

    internal void TriggerOnCurrentProfile(IJalnetiaProfile currentProfile, long ticks)
    {
      jalnetiaProfiles.TriggerOnCurrent(currentProfile, ticks);
    }
    
    /// <summary>
    /// The parent null check runs first, so a null parent throws before any other object is built.
    /// </summary>
    internal JalnetiaGsmDevice(SdkHandling parent, CommonObjects.Level0.GsmDevice gsmDevice)
    {
      if (parent == null)
      {
        throw new ArgumentNullException("parent");
      }
      this.parent = parent;
      // Must exist before Update runs, because Update writes the identity fields straight into it
      // and would fail on a null field.
      deviceDescription = new CommonObjects.Level0.DeviceDescription();
      // The profiles object is built from the raw device argument before Update runs, so a null
      // device reaches JalnetiaProfiles first and Update's null check may never be the one that
      // throws.
      jalnetiaProfiles = new JalnetiaProfiles(gsmDevice);
      // Until this call stores the snapshot, the gsmDevice field is null and every getter that
      // reads it would throw.
      Update(gsmDevice);
    }
  }
}
