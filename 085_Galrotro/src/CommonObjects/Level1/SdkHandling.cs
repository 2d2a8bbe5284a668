/*
 * Routes traffic in both directions between the application-facing Jalnetia child objects and the
 * side that drives or simulates the modem, by delegating to ten per-area parent objects created in
 * the constructor. Children call the internal request methods and pass themselves along. The
 * driving side subscribes to the "Called" events, whose handlers are stored in the parents through
 * the accessors here. It answers through the public Trigger methods and loads model data through
 * the Set methods. A few members cross areas: some triggers read an object or description list
 * from one parent and pass it to another, and the device and network getters check the calling
 * child against their own parent before returning another area's object, logging and returning
 * null on a mismatch.
 */
using System;
using System.Collections.Generic;
using Galrotro.Jalnetia.Contracts;
using CommonObjects.Level0;

namespace CommonObjects.Level1
{
  /// <summary>
  /// Hub between the application-facing Jalnetia objects and the code that simulates or drives the
  /// modem. Each area (AT, connection, device, location, manager, network, phonebook, SIM, SMS,
  /// USSD) has one parent object, and every member here forwards to one of them. The class keeps no
  /// state of its own, so the behaviour and any checks live in the parents.
  /// </summary>
  internal class SdkHandling : ISdkHandling
  {
    /// <summary>
    /// The add and remove accessors keep no field here. Each handler is stored in the AT parent's
    /// own event, so removal works only with the same delegate instance that was added, and the
    /// parent alone decides when handlers run. Every other event in this class follows this pattern
    /// with its own parent.
    /// </summary>
    public event Action<object> AtCommandsStartAtMonitoringCalled
    {
      add
      {
        atCommandsParent.StartAtMonitoringCalled += value;
      }
      remove
      {
        atCommandsParent.StartAtMonitoringCalled -= value;
      }
    }

    public event Action<object> AtCommandsStopAtMonitoringCalled
    {
      add
      {
        atCommandsParent.StopAtMonitoringCalled += value;
      }
      remove
      {
        atCommandsParent.StopAtMonitoringCalled -= value;
      }
    }

    public event Action<string> AtCommandsSendAtCommandCalled
    {
      add
      {
        atCommandsParent.SendAtCommandCalled += value;
      }
      remove
      {
        atCommandsParent.SendAtCommandCalled -= value;
      }
    }

    /// <summary>
    /// The state object and error are handed to the parent unchanged; nothing here pairs a result
    /// with the request that caused it.
    /// </summary>
    public void AtCommandsTriggerOnStartAtMonitoring(object state, JalnetiaError error)
    {
      atCommandsParent.TriggerOnStartAtMonitoring(state, error);
    }

    public void AtCommandsTriggerOnStopAtMonitoring(object state, JalnetiaError error)
    {
      atCommandsParent.TriggerOnStopAtMonitoring(state, error);
    }

    /// <summary>
    /// Carries only the raw response string, with no state or error, to the AT parent.
    /// </summary>
    public void AtCommandsTriggerOnAtMonitor(string atResponse)
    {
      atCommandsParent.TriggerOnAtMonitor(atResponse);
    }

    /// <summary>
    /// Receives just a flag rather than a model object; what the AT parent exposes for each value
    /// is decided there.
    /// </summary>
    public void AtCommandsSetObject(bool atCommandsExist)
    {
      atCommandsParent.SetObject(atCommandsExist);
    }

    /// <summary>
    /// The requesting child travels with the request so the parent can tell which object asked;
    /// this method adds no check of its own, unlike the device getters further down.
    /// </summary>
    internal void AtCommandsStartAtMonitoring(JalnetiaAtCommands child, object state)
    {
      atCommandsParent.StartAtMonitoring(child, state);
    }

    internal void AtCommandsStopAtMonitoring(JalnetiaAtCommands child, object state)
    {
      atCommandsParent.StopAtMonitoring(child, state);
    }

    /// <summary>
    /// The command text is forwarded as given; no format or length check happens here.
    /// </summary>
    internal void AtCommandsSendAtCommand(JalnetiaAtCommands child, string atCommand, object state)
    {
      atCommandsParent.SendAtCommand(child, atCommand, state);
    }

    /// <summary>
    /// The connection triggers take no arguments, so they carry no state or error to the connection
    /// parent.
    /// </summary>
    public void ConnectionTriggerOnDataTransferred()
    {
      connectionParent.TriggerOnDataTransferred();
    }

    public void ConnectionTriggerOnStateChange()
    {
      connectionParent.TriggerOnStateChange();
    }

    /// <summary>
    /// Installs the connection model in the connection parent, the same parent whose object
    /// NetworkGetConnection returns.
    /// </summary>
    public void ConnectionSetObject(Connection connection)
    {
      connectionParent.SetObject(connection);
    }

    /// <summary>
    /// Device events cover connect, disconnect, network query, operator selection, radio access
    /// preference and software enable, and all of them store their handlers in the device parent.
    /// </summary>
    public event Action<object> DeviceConnectCalled
    {
      add
      {
        deviceParent.ConnectCalled += value;
      }
      remove
      {
        deviceParent.ConnectCalled -= value;
      }
    }

    public event SdkAction<string, object> DeviceConnectWithApnCalled
    {
      add
      {
        deviceParent.ConnectWithApnCalled += value;
      }
      remove
      {
        deviceParent.ConnectWithApnCalled -= value;
      }
    }

    /// <summary>
    /// Three separate connect events exist, matching the three DeviceConnect overloads below; a
    /// handler attached to one of them is not attached to the other two.
    /// </summary>
    public event SdkAction<IJalnetiaProfile, object> DeviceConnectWithProfileCalled
    {
      add
      {
        deviceParent.ConnectWithProfileCalled += value;
      }
      remove
      {
        deviceParent.ConnectWithProfileCalled -= value;
      }
    }

    public event Action<object> DeviceDisconnectCalled
    {
      add
      {
        deviceParent.DisconnectCalled += value;
      }
      remove
      {
        deviceParent.DisconnectCalled -= value;
      }
    }

    public event Action<object> DeviceQueryAvailableNetworksCalled
    {
      add
      {
        deviceParent.QueryAvailableNetworksCalled += value;
      }
      remove
      {
        deviceParent.QueryAvailableNetworksCalled -= value;
      }
    }

    public event SdkAction<JalnetiaOperatorSelectionMode, string, object> DeviceSelectOperatorCalled
    {
      add
      {
        deviceParent.SelectOperatorCalled += value;
      }
      remove
      {
        deviceParent.SelectOperatorCalled -= value;
      }
    }

    public event SdkAction<JalnetiaRadioAccessPreference, object> DeviceSetSelectedRadioAccessPreferenceCalled
    {
      add
      {
        deviceParent.SetSelectedRadioAccessPreferenceCalled += value;
      }
      remove
      {
        deviceParent.SetSelectedRadioAccessPreferenceCalled -= value;
      }
    }

    public event SdkAction<bool, object> DeviceSetSoftwareEnabledCalled
    {
      add
      {
        deviceParent.SetSoftwareEnabledCalled += value;
      }
      remove
      {
        deviceParent.SetSoftwareEnabledCalled -= value;
      }
    }

    /// <summary>
    /// Only the connect result carries an error description besides the error code; disconnect and
    /// the other device results pass just state and error.
    /// </summary>
    public void DeviceTriggerOnConnect(object state, JalnetiaError error, JalnetiaErrorDescription errorDescription)
    {
      deviceParent.TriggerOnConnect(state, error, errorDescription);
    }

    public void DeviceTriggerOnDisconnect(object state, JalnetiaError error)
    {
      deviceParent.TriggerOnDisconnect(state, error);
    }

    /// <summary>
    /// Reads the network parent's object at the moment of the call and hands it to the device
    /// parent, so the notification carries whatever the network parent holds then rather than a
    /// value captured earlier.
    /// </summary>
    public void DeviceTriggerOnNetwork()
    {
      var network = networkParent.GetObject();
      deviceParent.TriggerOnNetwork(network);
    }

    public void DeviceTriggerOnNetworkRegistrationStatus()
    {
      deviceParent.TriggerOnNetworkRegistrationStatus();
    }

    /// <summary>
    /// Same pattern for the phonebook: the object comes from the phonebook parent, which
    /// PhonebookSetObject feeds, and goes to the device parent.
    /// </summary>
    public void DeviceTriggerOnPhonebook()
    {
      var phonebook = phonebookParent.GetObject();
      deviceParent.TriggerOnPhonebook(phonebook);
    }

    /// <summary>
    /// The available-network list is fetched from the network parent, the same parent
    /// NetworkSetDescriptions loads, and is passed with state and error to the device parent.
    /// </summary>
    public void DeviceTriggerOnQueryAvailableNetworks(object state, JalnetiaError error)
    {
      var networkDescriptions = networkParent.GetDescriptions();
      deviceParent.TriggerOnQueryAvailableNetworks(networkDescriptions, state, error);
    }

    public void DeviceTriggerOnSelectedRadioAccessPreference(object state, JalnetiaError error)
    {
      deviceParent.TriggerOnSelectedRadioAccessPreference(state, error);
    }

    public void DeviceTriggerOnSelectOperator(object state, JalnetiaError error)
    {
      deviceParent.TriggerOnSelectOperator(state, error);
    }

    public void DeviceTriggerOnSetSoftwareEnabled(object state, JalnetiaError error)
    {
      deviceParent.TriggerOnSetSoftwareEnabled(state, error);
    }

    /// <summary>
    /// The SIM object is read from the SIM parent at call time, so the parent that SimSetObject
    /// feeds supplies this notification.
    /// </summary>
    public void DeviceTriggerOnSim()
    {
      var sim = simParent.GetObject();
      deviceParent.TriggerOnSim(sim);
    }

    public void DeviceTriggerOnStatusChange()
    {
      deviceParent.TriggerOnStatusChange();
    }

    public void DeviceSetDescriptions(IEnumerable<DeviceDescription> deviceDescriptions)
    {
      deviceParent.SetDescriptions(deviceDescriptions);
    }

    public void DeviceSetObject(GsmDevice selectedDevice)
    {
      deviceParent.SetObject(selectedDevice);
    }

    /// <summary>
    /// Each getter of this form asks the device parent whether the child is the object it manages.
    /// If not, it logs the child type with a getter name and returns null, so callers must handle
    /// null. Otherwise it returns another area's object, here the AT parent's, with no further
    /// check. Example: a JalnetiaGsmDevice the device parent does not recognise gets null for its
    /// AT pass-through even when an AT object exists.
    /// </summary>
    internal IJalnetiaAtCommands DeviceGetAtPassThrough(JalnetiaGsmDevice child)
    {
      var isCorrectObject = deviceParent.IsCorrectObject(child);
      if (!isCorrectObject)
      {
        ParentFunctions.LogInvalidObject("JalnetiaGsmDevice", "get_AtPassThrough");
        return null;
      }

      return atCommandsParent.GetObject();
    }

    /// <summary>
    /// Same check against the device parent, then the location parent's object is returned.
    /// </summary>
    internal IJalnetiaLocation DeviceGetLocation(JalnetiaGsmDevice child)
    {
      var isCorrectObject = deviceParent.IsCorrectObject(child);
      if (!isCorrectObject)
      {
        ParentFunctions.LogInvalidObject("JalnetiaGsmDevice", "get_Location");
        return null;
      }

      return locationParent.GetObject();
    }

    internal IJalnetiaNetwork DeviceGetNetwork(JalnetiaGsmDevice child)
    {
      var isCorrectObject = deviceParent.IsCorrectObject(child);
      if (!isCorrectObject)
      {
        ParentFunctions.LogInvalidObject("JalnetiaGsmDevice", "get_Network");
        return null;
      }

      return networkParent.GetObject();
    }

    internal IJalnetiaPhonebook DeviceGetPhonebook(JalnetiaGsmDevice child)
    {
      var isCorrectObject = deviceParent.IsCorrectObject(child);
      if (!isCorrectObject)
      {
        ParentFunctions.LogInvalidObject("JalnetiaGsmDevice", "get_Phonebook");
        return null;
      }

      return phonebookParent.GetObject();
    }

    /// <summary>
    /// The SIM, SMS and USSD getters repeat the same check; only the logged getter name and the
    /// parent that supplies the result differ.
    /// </summary>
    internal IJalnetiaSim DeviceGetSim(JalnetiaGsmDevice child)
    {
      var isCorrectObject = deviceParent.IsCorrectObject(child);
      if (!isCorrectObject)
      {
        ParentFunctions.LogInvalidObject("JalnetiaGsmDevice", "get_Sim");
        return null;
      }

      return simParent.GetObject();
    }

    internal IJalnetiaSmsHandler DeviceGetSmsHandler(JalnetiaGsmDevice child)
    {
      var isCorrectObject = deviceParent.IsCorrectObject(child);
      if (!isCorrectObject)
      {
        ParentFunctions.LogInvalidObject("JalnetiaGsmDevice", "get_SmsHandler");
        return null;
      }

      return smsHandlerParent.GetObject();
    }

    internal IJalnetiaUssdCommands DeviceGetUssdPassThrough(JalnetiaGsmDevice child)
    {
      var isCorrectObject = deviceParent.IsCorrectObject(child);
      if (!isCorrectObject)
      {
        ParentFunctions.LogInvalidObject("JalnetiaGsmDevice", "get_UssdPassThrough");
        return null;
      }

      return ussdCommandsParent.GetObject();
    }

    /// <summary>
    /// With three overloads, a literal null as the second argument is ambiguous between the string
    /// and IJalnetiaProfile forms and will not compile, so callers must cast it.
    /// </summary>
    internal void DeviceConnect(JalnetiaGsmDevice device, object state)
    {
      deviceParent.Connect(device, state);
    }

    internal void DeviceConnect(JalnetiaGsmDevice device, string apn, object state)
    {
      deviceParent.Connect(device, apn, state);
    }

    internal void DeviceConnect(JalnetiaGsmDevice device, IJalnetiaProfile profile, object state)
    {
      deviceParent.Connect(device, profile, state);
    }

    internal void DeviceDisconnect(JalnetiaGsmDevice device, object state)
    {
      deviceParent.Disconnect(device, state);
    }

    internal void DeviceQueryAvailableNetworks(JalnetiaGsmDevice device, object state)
    {
      deviceParent.QueryAvailableNetworks(device, state);
    }

    /// <summary>
    /// Mode and PLMN string pass through unchanged; nothing here checks the PLMN against the chosen
    /// mode.
    /// </summary>
    internal void DeviceSelectOperator(JalnetiaGsmDevice device, JalnetiaOperatorSelectionMode mode, string plmn, object state)
    {
      deviceParent.SelectOperator(device, mode, plmn, state);
    }

    internal void DeviceSetSelectedRadioAccessPreference(JalnetiaGsmDevice device, JalnetiaRadioAccessPreference ratPreference, object state)
    {
      deviceParent.SetSelectedRadioAccessPreference(device, ratPreference, state);
    }

    /// <summary>
    /// The enable flag is forwarded as is; both true and false go through this one method.
    /// </summary>
    internal void DeviceSetSoftwareEnabled(JalnetiaGsmDevice device, bool enable, object state)
    {
      deviceParent.SetSoftwareEnabled(device, enable, state);
    }

    /// <summary>
    /// Location events store their handlers in the location parent; this one has a double argument
    /// ahead of the object argument.
    /// </summary>
    public event SdkAction<double, object> LocationSetUpdateDifferenceCalled
    {
      add
      {
        locationParent.SetUpdateDifferenceCalled += value;
      }
      remove
      {
        locationParent.SetUpdateDifferenceCalled -= value;
      }
    }

    public event Action<object> LocationStartCalled
    {
      add
      {
        locationParent.StartCalled += value;
      }
      remove
      {
        locationParent.StartCalled -= value;
      }
    }

    public event Action<object> LocationStopCalled
    {
      add
      {
        locationParent.StopCalled += value;
      }
      remove
      {
        locationParent.StopCalled -= value;
      }
    }

    /// <summary>
    /// Position and state changes take no arguments, while the start, stop and update-difference
    /// results carry state and error.
    /// </summary>
    public void LocationTriggerOnPositionChange()
    {
      locationParent.TriggerOnPositionChange();
    }

    public void LocationTriggerOnSetUpdateDifference(object state, JalnetiaError error)
    {
      locationParent.TriggerOnSetUpdateDifference(state, error);
    }

    public void LocationTriggerOnStart(object state, JalnetiaError error)
    {
      locationParent.TriggerOnStart(state, error);
    }

    public void LocationTriggerOnStop(object state, JalnetiaError error)
    {
      locationParent.TriggerOnStop(state, error);
    }

    public void LocationTriggerOnStateChange()
    {
      locationParent.TriggerOnStateChange();
    }

    public void LocationSetObject(Location location)
    {
      locationParent.SetObject(location);
    }

    /// <summary>
    /// The update difference is passed on without any range or sign check, so zero or negative
    /// values reach the location parent unchanged.
    /// </summary>
    internal void LocationSetUpdateDifference(JalnetiaLocation child, double updateDifference, object state)
    {
      locationParent.SetUpdateDifference(child, updateDifference, state);
    }

    internal void LocationStart(JalnetiaLocation child, object state)
    {
      locationParent.Start(child, state);
    }

    internal void LocationStop(JalnetiaLocation child, object state)
    {
      locationParent.Stop(child, state);
    }

    /// <summary>
    /// Manager events store their handlers in the manager parent; start has two events, one without
    /// and one with a string, alongside the two ManagerStart overloads below.
    /// </summary>
    public event Action<object> ManagerGetDeviceDescriptionsCalled
    {
      add
      {
        managerParent.GetDeviceDescriptionsCalled += value;
      }
      remove
      {
        managerParent.GetDeviceDescriptionsCalled -= value;
      }
    }

    public event Action<object> ManagerPauseCalled
    {
      add
      {
        managerParent.PauseCalled += value;
      }
      remove
      {
        managerParent.PauseCalled -= value;
      }
    }

    public event Action<object> ManagerResumeCalled
    {
      add
      {
        managerParent.ResumeCalled += value;
      }
      remove
      {
        managerParent.ResumeCalled -= value;
      }
    }

    public event SdkAction<string, object> ManagerSelectDeviceCalled
    {
      add
      {
        managerParent.SelectDeviceCalled += value;
      }
      remove
      {
        managerParent.SelectDeviceCalled -= value;
      }
    }

    public event Action<object> ManagerStartCalled
    {
      add
      {
        managerParent.StartCalled += value;
      }
      remove
      {
        managerParent.StartCalled -= value;
      }
    }

    public event SdkAction<string, object> ManagerStartWithIdCalled
    {
      add
      {
        managerParent.StartWithIdCalled += value;
      }
      remove
      {
        managerParent.StartWithIdCalled -= value;
      }
    }

    public event Action<object> ManagerStopCalled
    {
      add
      {
        managerParent.StopCalled += value;
      }
      remove
      {
        managerParent.StopCalled -= value;
      }
    }

    /// <summary>
    /// The device handed over with the result is read from the device parent when this runs, not
    /// captured at the time the selection was requested.
    /// </summary>
    public void ManagerTriggerOnDeviceSelected(object state, JalnetiaError error)
    {
      var device = deviceParent.GetObject();
      managerParent.TriggerOnDeviceSelected(device, state, error);
    }

    /// <summary>
    /// Both this result and the start result below take the device list from the device parent,
    /// which DeviceSetDescriptions loads.
    /// </summary>
    public void ManagerTriggerOnGetDeviceDescriptions(object state, JalnetiaError error)
    {
      var deviceDescriptions = deviceParent.GetDescriptions();
      managerParent.TriggerOnGetDeviceDescriptions(deviceDescriptions, state, error);
    }

    /// <summary>
    /// Pause reports no device, while resume below pulls the current device from the device parent.
    /// </summary>
    public void ManagerTriggerOnPause(object state, JalnetiaError error)
    {
      managerParent.TriggerOnPause(state, error);
    }

    public void ManagerTriggerOnResume(object state, JalnetiaError error)
    {
      var device = deviceParent.GetObject();
      managerParent.TriggerOnResume(device, state, error);
    }

    public void ManagerTriggerOnStart(object state, JalnetiaError error)
    {
      var deviceDescriptions = deviceParent.GetDescriptions();
      managerParent.TriggerOnStart(deviceDescriptions, state, error);
    }

    public void ManagerTriggerOnStop(object state, JalnetiaError error)
    {
      managerParent.TriggerOnStop(state, error);
    }

    /// <summary>
    /// Takes no child, so unlike the device and network getters nothing is checked before the
    /// manager parent's object is returned.
    /// </summary>
    internal IJalnetiaManager ManagerGetObject()
    {
      return managerParent.GetObject();
    }

    internal void ManagerGetDeviceDescriptions(JalnetiaManager child, object state)
    {
      managerParent.GetDeviceDescriptions(child, state);
    }

    internal void ManagerPause(JalnetiaManager child, object state)
    {
      managerParent.Pause(child, state);
    }

    internal void ManagerResume(JalnetiaManager child, object state)
    {
      managerParent.Resume(child, state);
    }

    /// <summary>
    /// The instance id string is forwarded unchanged; it is not matched against any known
    /// descriptions here.
    /// </summary>
    internal void ManagerSelectDevice(JalnetiaManager child, string deviceInstanceId, object state)
    {
      managerParent.SelectDevice(child, deviceInstanceId, state);
    }

    internal void ManagerStart(JalnetiaManager child, object state)
    {
      managerParent.Start(child, state);
    }

    /// <summary>
    /// This overload carries a device instance id and the one above does not; each calls the
    /// matching overload on the manager parent.
    /// </summary>
    internal void ManagerStart(JalnetiaManager child, string deviceInstanceId, object state)
    {
      managerParent.Start(child, deviceInstanceId, state);
    }

    internal void ManagerStop(JalnetiaManager child, object state)
    {
      managerParent.Stop(child, state);
    }

    /// <summary>
    /// Network triggers take no arguments; they only signal the network parent that some part of
    /// its data changed.
    /// </summary>
    public void NetworkTriggerOnNetRegistrationDataChanged()
    {
      networkParent.TriggerOnNetRegistrationDataChanged();
    }

    public void NetworkTriggerOnRadioAccessTechnologyChanged()
    {
      networkParent.TriggerOnRadioAccessTechnologyChanged();
    }

    public void NetworkTriggerOnRoamingChanged()
    {
      networkParent.TriggerOnRoamingChanged();
    }

    public void NetworkTriggerOnSignalStrength()
    {
      networkParent.TriggerOnSignalStrength();
    }

    /// <summary>
    /// Loads the list that DeviceTriggerOnQueryAvailableNetworks later fetches from the network
    /// parent.
    /// </summary>
    public void NetworkSetDescriptions(IEnumerable<NetworkDescription> networkDescriptions)
    {
      networkParent.SetDescriptions(networkDescriptions);
    }

    public void NetworkSetObject(Network network)
    {
      networkParent.SetObject(network);
    }

    /// <summary>
    /// The check here is against the network parent, not the device parent, so only the network
    /// child it recognises gets the connection object; any other gets null after the log entry.
    /// </summary>
    internal IJalnetiaConnection NetworkGetConnection(JalnetiaNetwork child)
    {
      var isCorrectObject = networkParent.IsCorrectObject(child);
      if (!isCorrectObject)
      {
        ParentFunctions.LogInvalidObject("JalnetiaNetwork", "get_Connection");
        return null;
      }

      return connectionParent.GetObject();
    }

    /// <summary>
    /// Delete and write events both carry a storage value and a list of entries, while the read
    /// event carries a storage value and a range string instead.
    /// </summary>
    public event SdkAction<JalnetiaPhonebookStorage, IList<IJalnetiaPhonebookEntry>, object> PhonebookDeleteEntriesCalled
    {
      add
      {
        phonebookParent.DeleteEntriesCalled += value;
      }
      remove
      {
        phonebookParent.DeleteEntriesCalled -= value;
      }
    }

    public event SdkAction<JalnetiaPhonebookStorage, string, object> PhonebookReadEntriesCalled
    {
      add
      {
        phonebookParent.ReadEntriesCalled += value;
      }
      remove
      {
        phonebookParent.ReadEntriesCalled -= value;
      }
    }

    public event SdkAction<JalnetiaPhonebookStorage, IList<IJalnetiaPhonebookEntry>, object> PhonebookWriteEntriesCalled
    {
      add
      {
        phonebookParent.WriteEntriesCalled += value;
      }
      remove
      {
        phonebookParent.WriteEntriesCalled -= value;
      }
    }

    public void PhonebookTriggerOnDeleteEntries(object state, JalnetiaError error)
    {
      phonebookParent.TriggerOnDeleteEntries(state, error);
    }

    public void PhonebookTriggerOnReadEntries(object state, JalnetiaError error)
    {
      phonebookParent.TriggerOnReadEntries(state, error);
    }

    public void PhonebookTriggerOnWriteEntries(object state, JalnetiaError error)
    {
      phonebookParent.TriggerOnWriteEntries(state, error);
    }

    /// <summary>
    /// The enumerable is passed to the phonebook parent as is; whether it is copied or enumerated
    /// later is up to that parent.
    /// </summary>
    public void PhonebookSetPhonebookEntries(IEnumerable<PhonebookEntry> phonebookEntries)
    {
      phonebookParent.SetPhonebookEntries(phonebookEntries);
    }

    public void PhonebookSetObject(Phonebook selectedPhonebook)
    {
      phonebookParent.SetObject(selectedPhonebook);
    }

    internal void PhonebookDeleteEntries(JalnetiaPhonebook child, JalnetiaPhonebookStorage storage, IList<IJalnetiaPhonebookEntry> entries, object state)
    {
      phonebookParent.DeleteEntries(child, storage, entries, state);
    }

    /// <summary>
    /// The range text is not parsed or validated here; an empty or malformed range reaches the
    /// phonebook parent unchanged.
    /// </summary>
    internal void PhonebookReadEntries(JalnetiaPhonebook child, JalnetiaPhonebookStorage storage, string range, object state)
    {
      phonebookParent.ReadEntries(child, storage, range, state);
    }

    internal void PhonebookWriteEntries(JalnetiaPhonebook child, JalnetiaPhonebookStorage storage, IList<IJalnetiaPhonebookEntry> entries, object state)
    {
      phonebookParent.WriteEntries(child, storage, entries, state);
    }

    /// <summary>
    /// There is no separate profiles parent; available and current profile notifications both go
    /// through the device parent.
    /// </summary>
    public void ProfilesTriggerOnAvailable()
    {
      deviceParent.TriggerOnAvailableProfiles();
    }

    public void ProfilesTriggerOnCurrent()
    {
      deviceParent.TriggerOnCurrentProfile();
    }

    /// <summary>
    /// PIN and PUK values travel as plain strings in these event arguments to every subscriber.
    /// </summary>
    public event SdkAction<string, string, object> SimChangePinCalled
    {
      add
      {
        simParent.ChangePinCalled += value;
      }
      remove
      {
        simParent.ChangePinCalled -= value;
      }
    }

    public event SdkAction<string, object> SimEnterPinCalled
    {
      add
      {
        simParent.EnterPinCalled += value;
      }
      remove
      {
        simParent.EnterPinCalled -= value;
      }
    }

    public event SdkAction<string, string, object> SimEnterPukCalled
    {
      add
      {
        simParent.EnterPukCalled += value;
      }
      remove
      {
        simParent.EnterPukCalled -= value;
      }
    }

    public event SdkAction<string, bool, object> SimSetIsPinRequestedCalled
    {
      add
      {
        simParent.SetIsPinRequestedCalled += value;
      }
      remove
      {
        simParent.SetIsPinRequestedCalled -= value;
      }
    }

    public void SimTriggerOnChangePin(object state, JalnetiaError error)
    {
      simParent.TriggerOnChangePin(state, error);
    }

    public void SimTriggerOnEnterPin(object state, JalnetiaError error)
    {
      simParent.TriggerOnEnterPin(state, error);
    }

    public void SimTriggerOnEnterPuk(object state, JalnetiaError error)
    {
      simParent.TriggerOnEnterPuk(state, error);
    }

    public void SimTriggerOnIsPinRequestedChange(object state, JalnetiaError error)
    {
      simParent.TriggerOnIsPinRequestedChange(state, error);
    }

    public void SimTriggerOnPinAttemptsRemaining()
    {
      simParent.TriggerOnPinAttemptsRemaining();
    }

    public void SimTriggerOnPukAttemptsRemaining()
    {
      simParent.TriggerOnPukAttemptsRemaining();
    }

    public void SimTriggerOnStatus()
    {
      simParent.TriggerOnStatus();
    }

    public void SimSetObject(Sim sim)
    {
      simParent.SetObject(sim);
    }

    /// <summary>
    /// Old PIN comes before new PIN; both are strings, so swapped arguments compile and are
    /// forwarded swapped.
    /// </summary>
    internal void SimChangePin(JalnetiaSim child, string oldPin, string newPin, object state)
    {
      simParent.ChangePin(child, oldPin, newPin, state);
    }

    internal void SimEnterPin(JalnetiaSim child, string pin, object state)
    {
      simParent.EnterPin(child, pin, state);
    }

    /// <summary>
    /// PUK first, then PIN; as with ChangePin, the compiler cannot catch an exchanged pair.
    /// </summary>
    internal void SimEnterPuk(JalnetiaSim child, string puk, string pin, object state)
    {
      simParent.EnterPuk(child, puk, pin, state);
    }

    /// <summary>
    /// The PIN accompanies the request flag; true and false share this one method.
    /// </summary>
    internal void SimSetIsPinRequested(JalnetiaSim child, string pin, bool request, object state)
    {
      simParent.SetIsPinRequested(child, pin, request, state);
    }

    /// <summary>
    /// SMS events store their handlers in the SMS parent; deletion has two events, one keyed by
    /// attribute and one by index, alongside the two DeleteSms overloads below.
    /// </summary>
    public event SdkAction<JalnetiaSmsAttribute, object> SmsHandlerDeleteSmsWithAttributeCalled
    {
      add
      {
        smsHandlerParent.DeleteSmsWithAttributeCalled += value;
      }
      remove
      {
        smsHandlerParent.DeleteSmsWithAttributeCalled -= value;
      }
    }

    /// <summary>
    /// The int index is not range-checked here, so zero and negative values are forwarded.
    /// </summary>
    public event SdkAction<int, object> SmsHandlerDeleteSmsWithIndexCalled
    {
      add
      {
        smsHandlerParent.DeleteSmsWithIndexCalled += value;
      }
      remove
      {
        smsHandlerParent.DeleteSmsWithIndexCalled -= value;
      }
    }

    public event SdkAction<JalnetiaSmsAttribute, object> SmsHandlerGetSmsListCalled
    {
      add
      {
        smsHandlerParent.GetSmsListCalled += value;
      }
      remove
      {
        smsHandlerParent.GetSmsListCalled -= value;
      }
    }

    public event SdkAction<IJalnetiaOutgoingSms, object> SmsHandlerSendSmsCalled
    {
      add
      {
        smsHandlerParent.SendSmsCalled += value;
      }
      remove
      {
        smsHandlerParent.SendSmsCalled -= value;
      }
    }

    public event SdkAction<string, object> SmsHandlerSetServiceCenterAddressCalled
    {
      add
      {
        smsHandlerParent.SetServiceCenterAddressCalled += value;
      }
      remove
      {
        smsHandlerParent.SetServiceCenterAddressCalled -= value;
      }
    }

    public event SdkAction<JalnetiaSmsStorage, object> SmsHandlerSetSmsStorageCalled
    {
      add
      {
        smsHandlerParent.SetSmsStorageCalled += value;
      }
      remove
      {
        smsHandlerParent.SetSmsStorageCalled -= value;
      }
    }

    /// <summary>
    /// One delete result trigger serves both deletion forms, by attribute and by index.
    /// </summary>
    public void SmsHandlerTriggerOnDeleteSms(object state, JalnetiaError error)
    {
      smsHandlerParent.TriggerOnDeleteSms(state, error);
    }

    public void SmsHandlerTriggerOnGetSmsList(object state, JalnetiaError error)
    {
      smsHandlerParent.TriggerOnGetSmsList(state, error);
    }

    public void SmsHandlerTriggerOnSendSms(object state, JalnetiaError error)
    {
      smsHandlerParent.TriggerOnSendSms(state, error);
    }

    public void SmsHandlerTriggerOnServiceCenterAddress(object state, JalnetiaError error)
    {
      smsHandlerParent.TriggerOnServiceCenterAddress(state, error);
    }

    public void SmsHandlerTriggerOnStatus()
    {
      smsHandlerParent.TriggerOnStatus();
    }

    public void SmsHandlerTriggerOnStorage(object state, JalnetiaError error)
    {
      smsHandlerParent.TriggerOnStorage(state, error);
    }

    /// <summary>
    /// The incoming messages are handed to the SMS parent as given, with no filtering here.
    /// </summary>
    public void SmsHandlerSetIncomingSmses(IEnumerable<IncomingSms> incomingSmses)
    {
      smsHandlerParent.SetIncomingSmses(incomingSmses);
    }

    public void SmsHandlerSetObject(SmsHandler selectedSmsHandler)
    {
      smsHandlerParent.SetObject(selectedSmsHandler);
    }

    internal void SmsHandlerDeleteSms(JalnetiaSmsHandler child, JalnetiaSmsAttribute selected, object state)
    {
      smsHandlerParent.DeleteSms(child, selected, state);
    }

    /// <summary>
    /// Chosen over the attribute overload by the int argument; the index goes through without
    /// bounds checks.
    /// </summary>
    internal void SmsHandlerDeleteSms(JalnetiaSmsHandler child, int index, object state)
    {
      smsHandlerParent.DeleteSms(child, index, state);
    }

    internal void SmsHandlerGetSmsList(JalnetiaSmsHandler child, JalnetiaSmsAttribute selected, object state)
    {
      smsHandlerParent.GetSmsList(child, selected, state);
    }

    internal void SmsHandlerSendSms(JalnetiaSmsHandler child, IJalnetiaOutgoingSms sms, object state)
    {
      smsHandlerParent.SendSms(child, sms, state);
    }

    internal void SmsHandlerSetServiceCenterAddress(JalnetiaSmsHandler child, string address, object state)
    {
      smsHandlerParent.SetServiceCenterAddress(child, address, state);
    }

    internal void SmsHandlerSetSmsStorage(JalnetiaSmsHandler child, JalnetiaSmsStorage storage, object state)
    {
      smsHandlerParent.SetSmsStorage(child, storage, state);
    }

    /// <summary>
    /// Only one USSD event exists, and its handlers live in the USSD parent.
    /// </summary>
    public event SdkAction<string, object> UssdCommandsSendUssdCommandCalled
    {
      add
      {
        ussdCommandsParent.SendUssdCommandCalled += value;
      }
      remove
      {
        ussdCommandsParent.SendUssdCommandCalled -= value;
      }
    }

    /// <summary>
    /// Unlike most result triggers, this one carries a payload, the USSD response text, alongside
    /// state and error.
    /// </summary>
    public void UssdCommandsTriggerOnSendUssdCommand(string ussdResponse, object state, JalnetiaError error)
    {
      ussdCommandsParent.TriggerOnSendUssdCommand(ussdResponse, state, error);
    }

    /// <summary>
    /// As with AT commands, a flag rather than a model object is handed to the USSD parent.
    /// </summary>
    public void UssdCommandsSetObject(bool ussdCommandsExist)
    {
      ussdCommandsParent.SetObject(ussdCommandsExist);
    }

    internal void UssdCommandsSendUssdCommand(JalnetiaUssdCommands child, string ussdCommand, object state)
    {
      ussdCommandsParent.SendUssdCommand(child, ussdCommand, state);
    }

    /// <summary>
    /// Each parent receives this instance while fields assigned later in the sequence are still
    /// null, so a parent must not reach other areas through the hub during its own construction.
    /// All ten references are set only once this constructor returns.
    /// </summary>
    internal SdkHandling()
    {
      atCommandsParent = new AtCommandsParent(this);
      connectionParent = new ConnectionParent(this);
      deviceParent = new DeviceParent(this);
      locationParent = new LocationParent(this);
      managerParent = new ManagerParent(this);
      networkParent = new NetworkParent(this);
      phonebookParent = new PhonebookParent(this);
      simParent = new SimParent(this);
      smsHandlerParent = new SmsHandlerParent(this);
      ussdCommandsParent = new UssdCommandsParent(this);
    }

    /// <summary>
    /// Readonly and assigned once in the constructor, so every forwarding member relies on them
    /// being set for the life of the instance.
    /// </summary>
    private readonly AtCommandsParent atCommandsParent;
    private readonly ConnectionParent connectionParent;
    private readonly DeviceParent deviceParent;
    private readonly LocationParent locationParent;
    private readonly ManagerParent managerParent;
    private readonly NetworkParent networkParent;
    private readonly PhonebookParent phonebookParent;
    private readonly SimParent simParent;
    private readonly SmsHandlerParent smsHandlerParent;
    private readonly UssdCommandsParent ussdCommandsParent;
  }
}
