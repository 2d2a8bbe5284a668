/*
 * Holds one process-wide snapshot of device, SIM, mobile network and connection data in static
 * fields, and turns incoming updates into log lines and InfoChanged notifications. Each Update
 * method compares the new values with the stored ones and returns quietly when nothing differs.
 * Otherwise it stores the values, stamps the matching tick field and logs the before and after
 * text through LogChange. Except for device updates, it then raises a change flag through
 * TriggerInfoChanged. AddSimInfo creates the SIM object on demand and RemoveSimInfo can clear it,
 * while the device, network and connection objects exist from the static constructor onward.
 * Network and connection changes are logged but not announced until UpdateNetworkAndConnectionInfo
 * sets networkAndConnectionExist.
 */
using System;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Legacy
{
   /// <summary>
   /// Class <c>CurrentInformation</c> keeps track of current information about Device, Mobile
   /// Network and Mobile Connection.
   /// </summary>
   internal static class CurrentInformation
   {
      /// <summary>
      /// Change value sent to InfoChanged as one notification when UpdateNetworkAndConnectionInfo
      /// switches networkAndConnectionExist on; it is cast from a raw number rather than taken from
      /// a named enum member.
      /// </summary>
      private const L1MobileDeviceAccessChange NetworkAndConnectionAdded = (L1MobileDeviceAccessChange)0x010400;
      /// <summary>
      /// Counterpart sent as one notification when UpdateNetworkAndConnectionInfo switches
      /// networkAndConnectionExist off.
      /// </summary>
      private const L1MobileDeviceAccessChange NetworkAndConnectionRemoved = (L1MobileDeviceAccessChange)0x020800;

      /// <summary>
      /// Change names that LogChange puts in front of the before/after text, giving lines such as
      /// "NetworkChanged: old -&gt; new".
      /// </summary>
      private const string DeviceChanged = "DeviceChanged";
      private const string SimChanged = "SimChanged";
      private const string NetworkChanged = "NetworkChanged";
      private const string ConnectionChanged = "ConnectionChanged";

      /// <summary>
      /// Created in the static constructor and never reassigned, so Device never returns null.
      /// </summary>
      private static MobileDeviceInfo device;

      /// <summary>
      /// Null until the first SIM update, when AddSimInfo creates it; RemoveSimInfo sets it back to
      /// null, so Sim can return null.
      /// </summary>
      private static MobileSimInfo sim;

      /// <summary>
      /// Visibility gate for network and connection data. While it is false, updates are still
      /// stored but logged with the "Internal" prefix, no InfoChanged is raised for them, and
      /// ExternalNetwork and ExternalConnection return null.
      /// </summary>
      private static bool networkAndConnectionExist;
      /// <summary>
      /// Assigned only in the static constructor and updated in place by the UpdateNetworkInfo
      /// overloads, whether or not the network is currently visible.
      /// </summary>
      private static readonly MobileNetworkInfo network;
      private static readonly MobileConnectionInfo connection;

      /// <summary>
      /// Raised only through TriggerInfoChanged, which drops a zero change.
      /// </summary>
      internal static event Action<L1MobileDeviceAccessChange> InfoChanged;

      internal static event Galrotro.Base.Contracts.Action AbcErrorOnConnect;

      internal static State ConnectionState { get; set; }

      /// <summary>
      /// Logs the call, then hands AbcErrorOnConnect to DelegateHandlerProvider.AsyncInvoke instead
      /// of invoking the event directly.
      /// </summary>
      internal static void TriggerAbcErrorOnConnect()
      {
         ObraTo.logger.Log(TraceLevel.Info, "TriggerAbcErrorOnConnect");
         DelegateHandlerProvider.AsyncInvoke(AbcErrorOnConnect);
      }

      #region Device members

      internal static IL1MobileDeviceInfo Device
      {
         get { return device; }
      }

      internal static bool DevicePresent;

      /// <summary>
      /// Only the model is compared. When it differs, IdentityChangeTicks is stamped and the change
      /// is logged, but no InfoChanged is raised, unlike the SIM, network and connection updates.
      /// </summary>
      internal static void UpdateDeviceInfo(string model, long ticks)
      {
         // Model is derived and encoded from the CVC S__n__n__n or F__n__n and it should 
         // never be null
         model = model ?? string.Empty;

         // Captured before any field is written so that the log shows the old text.
         string deviceContentBeforeUpdate = device.ToString();

         bool changed = false;
         if (device.Model != model)
         {
            device.Model = model;
            changed = true;
         }

         // Same model: nothing is stamped or logged.
         if (!changed)
         {
            return;
         }

         device.IdentityChangeTicks = ticks;

         string deviceContentAfterUpdate = device.ToString();
         LogChange(false, DeviceChanged, deviceContentBeforeUpdate, deviceContentAfterUpdate);
      }

      #endregion Device members

      #region SIM members

      internal static IL1MobileSimInfo Sim
      {
         get { return sim; }
      }

      /// <summary>
      /// Does nothing when there is no SIM, so a repeated removal neither logs nor raises
      /// SimRemoved a second time.
      /// </summary>
      internal static void RemoveSimInfo()
      {
         if (sim == null)
         {
            return;
         }

         string simContentBeforeUpdate = sim.ToString();
         sim = null;
         LogChange(false, SimChanged, simContentBeforeUpdate, "null");

         TriggerInfoChanged(L1MobileDeviceAccessChange.SimRemoved);
      }

      /// <summary>
      /// -1 is the value AddSimInfo gives every attempt counter, so this restores the initial
      /// counters; if no SIM exists yet, the call creates one and reports SimAdded.
      /// </summary>
      internal static void ClearPinAndPukAttempts(long ticks)
      {
         UpdateSimInfo(-1, -1, -1, -1, ticks);
      }

      /// <summary>
      /// AddSimInfo returns SimAdded when it had to create the SIM and 0 otherwise. A newly created
      /// SIM logs its previous text as "null" and reports SimAdded even if the values also changed;
      /// an existing SIM reports the specific change. Example: with sim null, a call with (3, 3,
      /// 10, 10, t) gives SimAdded, sets the counters, sets AttemptsChangeTicks to t and logs
      /// "SimChanged: null -&gt; ...".
      /// </summary>
      internal static void UpdateSimInfo(int pin, int pin2, int puk, int puk2, long ticks)
      {
         L1MobileDeviceAccessChange change = AddSimInfo(ticks);

         string simContentBeforeUpdate = "null";
         if (change == 0)
         {
            simContentBeforeUpdate = sim.ToString();
         }

         // All four counters are written together when any one of them differs.
         if (sim.PinAttemptsRemaining != pin || sim.PukAttemptsRemaining != puk ||
             sim.Pin2AttemptsRemaining != pin2 || sim.Puk2AttemptsRemaining != puk2)
         {
            sim.PinAttemptsRemaining = pin;
            sim.PukAttemptsRemaining = puk;
            sim.Pin2AttemptsRemaining = pin2;
            sim.Puk2AttemptsRemaining = puk2;

            if (change == 0)
            {
               change = L1MobileDeviceAccessChange.SimAttemptsChanged;
            }
         }

         // Zero here means the SIM already existed and no counter differed, so nothing is stamped,
         // logged or raised.
         if (change == 0)
         {
            return;
         }

         sim.AttemptsChangeTicks = ticks;

         string simContentAfterUpdate = sim.ToString();
         LogChange(false, SimChanged, simContentBeforeUpdate, simContentAfterUpdate);
         TriggerInfoChanged(change);
      }

      /// <summary>
      /// Follows the same pattern as the attempts overload. A status change on an existing SIM
      /// reports SimStatusChanged and stamps StatusChangeTicks.
      /// </summary>
      internal static void UpdateSimInfo(L1SimStatus status, long ticks)
      {
         L1MobileDeviceAccessChange change = AddSimInfo(ticks);

         string simContentBeforeUpdate = "null";
         if (change == 0)
         {
            simContentBeforeUpdate = sim.ToString();
         }

         if (sim.Status != status)
         {
            sim.Status = status;

            if (change == 0)
            {
               change = L1MobileDeviceAccessChange.SimStatusChanged;
            }
         }

         if (change == 0)
         {
            return;
         }

         sim.StatusChangeTicks = ticks;

         string simContentAfterUpdate = sim.ToString();
         LogChange(false, SimChanged, simContentBeforeUpdate, simContentAfterUpdate);
         TriggerInfoChanged(change);
      }

      /// <summary>
      /// A security change on an existing SIM reports SimSecurityChanged and stamps
      /// IdentityChangeTicks, the same tick field that the identity-string updates use.
      /// </summary>
      internal static void UpdateSimInfo(SimSecurity security, long ticks)
      {
         L1MobileDeviceAccessChange change = AddSimInfo(ticks);

         string simContentBeforeUpdate = "null";
         if (change == 0)
         {
            simContentBeforeUpdate = sim.ToString();
         }

         if (sim.Security != security)
         {
            sim.Security = security;

            if (change == 0)
            {
               change = L1MobileDeviceAccessChange.SimSecurityChanged;
            }
         }

         if (change == 0)
         {
            return;
         }

         sim.IdentityChangeTicks = ticks;

         string simContentAfterUpdate = sim.ToString();
         LogChange(false, SimChanged, simContentBeforeUpdate, simContentAfterUpdate);
         TriggerInfoChanged(change);
      }

      /// <summary>
      /// AddSimInfo has to run before the sim fields are read for the values that stay the same:
      /// with no SIM yet, reading sim.HomeOpId first would throw a NullReferenceException. Only
      /// iccId is new here.
      /// </summary>
      internal static void UpdateSimInfo(string iccId, long ticks)
      {
         L1MobileDeviceAccessChange change = AddSimInfo(ticks);
         UpdateSimInfo(change, sim.HomeOpId, iccId, sim.Imsi, sim.Msisdn, ticks);
      }

      /// <summary>
      /// Same ordering as the single-ICCID overload; here iccId and msisdn are new, and HomeOpId
      /// and Imsi are passed through unchanged.
      /// </summary>
      internal static void UpdateSimInfo(string iccId, string msisdn, long ticks)
      {
         L1MobileDeviceAccessChange change = AddSimInfo(ticks);
         UpdateSimInfo(change, sim.HomeOpId, iccId, sim.Imsi, msisdn, ticks);
      }

      /// <summary>
      /// Same ordering; here homeOpId, iccId and imsi are new, and the current Msisdn is kept.
      /// </summary>
      internal static void UpdateSimInfo(string homeOpId, string iccId, string imsi, long ticks)
      {
         L1MobileDeviceAccessChange change = AddSimInfo(ticks);
         UpdateSimInfo(change, homeOpId, iccId, imsi, sim.Msisdn, ticks);
      }

      /// <summary>
      /// Takes the change already computed by the caller's AddSimInfo call. Calling AddSimInfo
      /// again here would return 0 for the now-existing SIM and lose the SimAdded flag.
      /// </summary>
      private static void UpdateSimInfo(L1MobileDeviceAccessChange change, string homeOpId, string iccId,
                                        string imsi, string msisdn,
                                        long ticks)
      {
         // these values i.e the imsi, iccid, msisdn and the home operator id are derived from sim information
         // and hence should never be null
         homeOpId = homeOpId ?? string.Empty;
         iccId = iccId ?? string.Empty;
         imsi = imsi ?? string.Empty;
         msisdn = msisdn ?? string.Empty;

         string simContentBeforeUpdate = "null";
         if (change == 0)
         {
            simContentBeforeUpdate = sim.ToString();
         }

         // The four identity strings are replaced together when any one of them differs. Inputs
         // have already been normalised from null to empty, so a null input matches the initial
         // empty value.
         if (sim.HomeOpId != homeOpId || sim.IccId != iccId || sim.Imsi != imsi || sim.Msisdn != msisdn)
         {
            sim.HomeOpId = homeOpId;
            sim.IccId = iccId;
            sim.Imsi = imsi;
            sim.Msisdn = msisdn;

            if (change == 0)
            {
               change = L1MobileDeviceAccessChange.SimSecurityChanged;
            }
         }

         if (change == 0)
         {
            return;
         }

         sim.IdentityChangeTicks = ticks;

         string simContentAfterUpdate = sim.ToString();
         LogChange(false, SimChanged, simContentBeforeUpdate, simContentAfterUpdate);
         TriggerInfoChanged(change);
      }

      /// <summary>
      /// Creates the SIM with empty identity strings, SimSecurity.None, NotAvailable status, every
      /// attempt counter at -1 and all three tick stamps set to ticks. Callers read the return
      /// value 0 as "SIM already present".
      /// </summary>
      private static L1MobileDeviceAccessChange AddSimInfo(long ticks)
      {
         if (sim != null)
         {
            return 0;
         }

         sim = new MobileSimInfo();
         sim.HomeOpId = string.Empty;
         sim.IccId = string.Empty;
         sim.Imsi = string.Empty;
         sim.Msisdn = string.Empty;
         sim.Security = SimSecurity.None;
         sim.IdentityChangeTicks = ticks;
         sim.PinAttemptsRemaining = -1;
         sim.PukAttemptsRemaining = -1;
         sim.Pin2AttemptsRemaining = -1;
         sim.Puk2AttemptsRemaining = -1;
         sim.AttemptsChangeTicks = ticks;
         sim.Status = L1SimStatus.NotAvailable;
         sim.StatusChangeTicks = ticks;

         return L1MobileDeviceAccessChange.SimAdded;
      }

      #endregion SIM members

      #region Network members

      /// <summary>
      /// Null while networkAndConnectionExist is false; Network returns the stored object whatever
      /// the flag is.
      /// </summary>
      internal static IL1MobileNetworkInfo ExternalNetwork
      {
         get
         {
            if (networkAndConnectionExist)
            {
               return Network;
            }

            return null;
         }
      }

      internal static IL1MobileNetworkInfo Network
      {
         get { return network; }
      }

      /// <summary>
      /// Radio access technology shares CarrierChangeTicks and the NetworkCarrierChange flag with
      /// the carrier id/name overload.
      /// </summary>
      internal static void UpdateNetworkInfo(ConnectionType radioAccessTechnology, long ticks)
      {
         string networkContentBeforeUpdate = network.ToString();

         bool changed = false;

         if (network.RadioAccessTechnology != radioAccessTechnology)
         {
            network.RadioAccessTechnology = radioAccessTechnology;
            changed = true;
         }

         if (!changed)
         {
            return;
         }

         network.CarrierChangeTicks = ticks;

         string networkContentAfterUpdate = network.ToString();
         // Logged as "Internal" while the network is hidden. The stored value still changes, so it
         // is current when UpdateNetworkAndConnectionInfo later reveals the network.
         LogChange(!networkAndConnectionExist, NetworkChanged, networkContentBeforeUpdate, networkContentAfterUpdate);

         if (networkAndConnectionExist)
         {
            TriggerInfoChanged(L1MobileDeviceAccessChange.NetworkCarrierChange);
         }
      }

      internal static void UpdateNetworkInfo(bool roaming, long ticks)
      {
         string networkContentBeforeUpdate = network.ToString();

         bool changed = false;

         if (network.Roaming != roaming)
         {
            network.Roaming = roaming;
            changed = true;
         }

         if (!changed)
         {
            return;
         }

         network.RoamingChangeTicks = ticks;

         string networkContentAfterUpdate = network.ToString();
         LogChange(!networkAndConnectionExist, NetworkChanged, networkContentBeforeUpdate, networkContentAfterUpdate);

         if (networkAndConnectionExist)
         {
            TriggerInfoChanged(L1MobileDeviceAccessChange.NetworkRoamingChange);
         }
      }

      /// <summary>
      /// Update SignalStrength dBm
      /// </summary>
      internal static void UpdateNetworkInfo(int dbmSignalStrength, long ticks)
      {
         string networkContentBeforeUpdate = network.ToString();

         bool changed = false;
         // The comparison uses the converted 0–31 value, so dBm readings that map to the same step
         // cause no change or event. For example, -73 and -72 both convert to 20.
         int tempSignalStrength = ConvertDbmIntoMicrosoftSignalStrength(dbmSignalStrength);
         if (network.SignalStrength != tempSignalStrength)
         {
            network.SignalStrength = tempSignalStrength;
            changed = true;
         }

         if (!changed)
         {
            return;
         }

         network.SignalStrengthChangeTicks = ticks;

         string networkContentAfterUpdate = network.ToString();
         LogChange(!networkAndConnectionExist, NetworkChanged, networkContentBeforeUpdate, networkContentAfterUpdate);

         if (networkAndConnectionExist)
         {
            TriggerInfoChanged(L1MobileDeviceAccessChange.NetworkSignalStrengthChange);
         }
      }

      /// <summary>
      /// Any mix of differing cell ID, LAC and RNC ID values produces one update with a single
      /// LocationChangeTicks stamp and one NetworkLocationChange event.
      /// </summary>
      internal static void UpdateNetworkInfo(string cellId, string lac, string rncId, long ticks)
      {
         // The value in the fields, cell ID, lac and rnc ID are stored values from GPRS. They are empty strings if the radio
         // connection type is set to 2G.
         cellId = cellId ?? string.Empty;
         lac = lac ?? string.Empty;
         rncId = rncId ?? string.Empty;

         string networkContentBeforeUpdate = network.ToString();

         bool changed = false;

         if (network.CellId != cellId)
         {
            network.CellId = cellId;
            changed = true;
         }

         if (network.Lac != lac)
         {
            network.Lac = lac;
            changed = true;
         }

         if (network.RncId != rncId)
         {
            network.RncId = rncId;
            changed = true;
         }

         if (!changed)
         {
            return;
         }

         network.LocationChangeTicks = ticks;

         string networkContentAfterUpdate = network.ToString();
         LogChange(!networkAndConnectionExist, NetworkChanged, networkContentBeforeUpdate, networkContentAfterUpdate);

         if (networkAndConnectionExist)
         {
            TriggerInfoChanged(L1MobileDeviceAccessChange.NetworkLocationChange);
         }
      }

      /// <summary>
      /// Update network provider
      /// </summary>
      internal static void UpdateNetworkInfo(int carrierId, string name, long ticks)
      {
         // The value in the update name is the name of the network provider and is an empty string if not available.
         name = name ?? string.Empty;

         string networkContentBeforeUpdate = network.ToString();

         bool changed = false;

         // Id and name are compared separately; either one differing counts as a single carrier
         // change.
         if (network.CarrierId != carrierId)
         {
            network.CarrierId = carrierId;
            changed = true;
         }

         if (network.Name != name)
         {
            network.Name = name;
            changed = true;
         }

         if (!changed)
         {
            return;
         }

         network.CarrierChangeTicks = ticks;

         string networkContentAfterUpdate = network.ToString();
         LogChange(!networkAndConnectionExist, NetworkChanged, networkContentBeforeUpdate, networkContentAfterUpdate);

         if (networkAndConnectionExist)
         {
            TriggerInfoChanged(L1MobileDeviceAccessChange.NetworkCarrierChange);
         }
      }

      #endregion Network members

      #region Connection members

      internal static DateTime ConnectionStarted { get; set; }

      internal static long StartTicks { get; set; }

      /// <summary>
      /// Null while networkAndConnectionExist is false; Connection always returns the stored
      /// object.
      /// </summary>
      internal static IL1MobileConnectionInfo ExternalConnection
      {
         get
         {
            if (networkAndConnectionExist)
            {
               return Connection;
            }

            return null;
         }
      }

      internal static IL1MobileConnectionInfo Connection
      {
         get { return connection; }
      }

      /// <summary>
      /// If the flag already has the requested value, only the state is applied, through
      /// UpdateConnectionInfo. On a real switch, the state is set and, for any state other than
      /// Connected, the data counters are zeroed without per-field events. Both objects are then
      /// logged as appearing ("null -&gt; after") or disappearing ("before -&gt; null"), and one
      /// combined change is raised.
      /// </summary>
      internal static void UpdateNetworkAndConnectionInfo(bool networkAndConnectionExist, L1ConnectionState state)
      {
         // Ticks come from TickProvider here, while the other update methods take them from the
         // caller.
         long ticks = TickProvider.GetTickCount();

         bool changed = false;

         // The parameter has the same name as the field, so the field is reached through the class
         // name.
         if (CurrentInformation.networkAndConnectionExist != networkAndConnectionExist)
         {
            CurrentInformation.networkAndConnectionExist = networkAndConnectionExist;
            changed = true;
         }

         if (!changed)
         {
            UpdateConnectionInfo(state, ticks);
            return;
         }

         // Only the removal branch uses these texts.
         string networkContentBeforeUpdate = network.ToString();
         string connectionContentBeforeUpdate = connection.ToString();

         if (connection.State != state)
         {
            connection.State = state;
            connection.StateChangeTicks = ticks;
         }

         // Data counters are kept at 0 whenever the state is not Connected; DataChangeTicks is
         // stamped only when a counter actually changed.
         if (state != L1ConnectionState.Connected)
         {
            if (connection.DataDownload != 0)
            {
               connection.DataDownload = 0;
               connection.DataChangeTicks = ticks;
            }
            
            if (connection.DataUpload != 0)
            {
               connection.DataUpload = 0;
               connection.DataChangeTicks = ticks;
            }
         }

         string networkContentAfterUpdate = network.ToString();
         string connectionContentAfterUpdate = connection.ToString();

         // The field already holds the new value at this point, so true means the network and
         // connection have just been added.
         if (CurrentInformation.networkAndConnectionExist)
         {
            LogChange(false, NetworkChanged, "null", networkContentAfterUpdate);
            LogChange(false, ConnectionChanged, "null", connectionContentAfterUpdate);
            TriggerInfoChanged(NetworkAndConnectionAdded);
         }
         else
         {
            LogChange(false, NetworkChanged, networkContentBeforeUpdate, "null");
            LogChange(false, ConnectionChanged, connectionContentBeforeUpdate, "null");
            TriggerInfoChanged(NetworkAndConnectionRemoved);
         }
      }

      /// <summary>
      /// Counts passed while the state is not Connected are replaced by 0. For example, a
      /// Disconnected state with (500, 200), when the stored counts are already 0, leaves nothing
      /// changed and returns without logging. Both counters share one DataChangeTicks stamp and one
      /// ConnectionDataChange flag.
      /// </summary>
      internal static void UpdateConnectionInfo(long dataDownload, long dataUpload, long ticks)
      {
         string connectionContentBeforeUpdate = connection.ToString();

         L1MobileDeviceAccessChange change = 0;

         if (connection.State != L1ConnectionState.Connected)
         {
            dataDownload = 0;
            dataUpload = 0;
         }

         if (connection.DataDownload != dataDownload)
         {
            connection.DataDownload = dataDownload;
            connection.DataChangeTicks = ticks;
            
            change |= L1MobileDeviceAccessChange.ConnectionDataChange;
         }
         
         if (connection.DataUpload != dataUpload)
         {
            connection.DataUpload = dataUpload;
            connection.DataChangeTicks = ticks;
            
            change |= L1MobileDeviceAccessChange.ConnectionDataChange;
         }

         if (change == 0)
         {
            return;
         }

         string connectionContentAfterUpdate = connection.ToString();
         LogChange(!networkAndConnectionExist, ConnectionChanged, connectionContentBeforeUpdate, connectionContentAfterUpdate);

         if (networkAndConnectionExist)
         {
            TriggerInfoChanged(change);
         }
      }

      /// <summary>
      /// Flags are OR-ed together, so a switch to a non-Connected state that also clears data
      /// reports ConnectionStateChange and ConnectionDataChange in one event.
      /// </summary>
      internal static void UpdateConnectionInfo(L1ConnectionState state, long ticks)
      {
         string connectionContentBeforeUpdate = connection.ToString();

         L1MobileDeviceAccessChange change = 0;

         if (connection.State != state)
         {
            connection.State = state;
            connection.StateChangeTicks = ticks;
            
            change |= L1MobileDeviceAccessChange.ConnectionStateChange;
         }

         if (state != L1ConnectionState.Connected)
         {
            if (connection.DataDownload != 0)
            {
               connection.DataDownload = 0;
               connection.DataChangeTicks = ticks;
               
               change |= L1MobileDeviceAccessChange.ConnectionDataChange;
            }
            
            if (connection.DataUpload != 0)
            {
               connection.DataUpload = 0;
               connection.DataChangeTicks = ticks;
               
               change |= L1MobileDeviceAccessChange.ConnectionDataChange;
            }
         }

         if (change == 0)
         {
            return;
         }

         string connectionContentAfterUpdate = connection.ToString();
         LogChange(!networkAndConnectionExist, ConnectionChanged, connectionContentBeforeUpdate, connectionContentAfterUpdate);

         if (networkAndConnectionExist)
         {
            TriggerInfoChanged(change);
         }
      }

      #endregion Connection members

      /// <summary>
      /// Example: onlyInternal true with NetworkChanged logs "InternalNetworkChanged: before -&gt;
      /// after"; with false the prefix is empty.
      /// </summary>
      private static void LogChange(bool onlyInternal, string changeName, string previousString, string currentString)
      {
         string infixText = onlyInternal ? "Internal" : string.Empty;

         ObraTo.logger.Log(TraceLevel.Info, "{0}{1}: {2} -> {3}", new[]{infixText, changeName, previousString, currentString});
      }

      /// <summary>
      /// A zero change is dropped here, so InfoChanged never receives it.
      /// </summary>
      private static void TriggerInfoChanged(L1MobileDeviceAccessChange change)
      {
         if (change == 0)
         {
            return;
         }

         ObraTo.logger.Log(TraceLevel.Info, "CurrentInformation.TriggerInfoChanged: change={0}", new object[]{change});
         DelegateHandlerProvider.AsyncInvoke(InfoChanged, change);
      }

      /// <summary>
      /// Adds 113, halves with integer division and clamps to 0–31. For example, -73 dBm gives 40,
      /// then 20; -40 gives 73, then 36, clamped to 31; -120 gives -7, then -3, clamped to 0.
      /// </summary>
      private static int ConvertDbmIntoMicrosoftSignalStrength(int dbmSignalStrength)
      {
         int dbmIncreaseWithRssi = dbmSignalStrength + 113;
         dbmIncreaseWithRssi = dbmIncreaseWithRssi / 2;

         if (dbmIncreaseWithRssi < 0)
         {
            dbmIncreaseWithRssi = 0;
         }
         else if (dbmIncreaseWithRssi > 31)
         {
            dbmIncreaseWithRssi = 31;
         }

         return dbmIncreaseWithRssi;
      }

      #region Construction

      /// <summary>
      /// sim is left null so that the first SIM update reports SimAdded. Strings start empty so
      /// that null inputs, which the updates normalise to empty, compare equal to the initial
      /// state; for example, UpdateNetworkInfo(null, null, null, t) changes nothing.
      /// </summary>
      static CurrentInformation()
      {
         ConnectionState = State.Unknown;
         DevicePresent = false;

         device = new MobileDeviceInfo();
         device.Model = string.Empty;

         sim = null;

         networkAndConnectionExist = false;
         network = new MobileNetworkInfo();
         network.CellId = string.Empty;
         network.Lac = string.Empty;
         network.Name = string.Empty;
         network.RncId = string.Empty;
         ConnectionStarted = new DateTime(0);
         StartTicks = 0;

         connection = new MobileConnectionInfo();
      }

      #endregion Construction
   }
}
