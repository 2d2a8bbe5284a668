/*
 * Copies and merges snapshots of a GSM device, its SIM, network, connection, SMS handler and
 * profiles. Each Copy overload builds a new instance field by field, so a caller can keep its own
 * snapshot apart from freshly read data. Each Update method compares an old object with a newer
 * one over one group of fields, writes that whole group into the old object in place when any
 * member differs, and returns true only then. Callers can thus keep one long-lived object and
 * learn, group by group, what changed between two reads. Profile comparison runs through the
 * private Update and AreEqual, which treats two null addresses as equal.
 */
namespace Quickstartsdk.Level2
{
    using System.Net;

    using CommonObjects.Level0;

    /// <summary>
    /// This class contains common functions that are used in both status processing and reset processing.
    /// This class is expected to be minimal.
    /// If a function becomes specialized for only one vendor, it should be moved to the appropriate vendor file.
    /// If functions are added, then a comment block attributing them to the appropriate vendor must be inserted before their definition.
    /// </summary>
    internal static class CommonFunctions
    {
        internal static GsmDevice Copy(GsmDevice original)
        {
            GsmDevice copy = new GsmDevice();

            // Clearing first makes the copy hold exactly the original's profiles, in the same
            // order, whatever the new instance started with.
            copy.AvailableProfiles.Clear();

            foreach (Profile originalProfile in original.AvailableProfiles)
            {
                // Each profile is copied rather than shared, so later in-place updates to either
                // device's profiles do not reach the other.
                Profile profileCopy = Copy(originalProfile);

                copy.AvailableProfiles.Add(profileCopy);
            }

            // A null current profile stays null; otherwise it gets its own copy, never the
            // original's instance.
            copy.CurrentProfile = null;
            if (original.CurrentProfile != null)
            {
                copy.CurrentProfile = Copy(original.CurrentProfile);
            }

            copy.FirmwareVersion = original.FirmwareVersion;
            copy.Imei = original.Imei;
            copy.Model = original.Model;
            copy.NetworkRegistrationStatus = original.NetworkRegistrationStatus;

            return copy;
        }

        /// <summary>
        /// Returns true when the old device's profile list was replaced. Equal counts are compared
        /// index by index; differing counts skip the comparison and go straight to replacement.
        /// Example: old and new each hold 3 profiles and only index 1 differs, so the loop stops
        /// there and the list is rebuilt from all 3 new profiles. Two empty lists return false.
        /// Since matching is by position, the same profiles in a different order count as a change.
        /// </summary>
        internal static bool UpdateAvailableProfiles(GsmDevice oldDevice, GsmDevice newDevice)
        {
            if (oldDevice.AvailableProfiles.Count == newDevice.AvailableProfiles.Count)
            {
                bool changed = false;

                for (int i = 0; i < oldDevice.AvailableProfiles.Count; ++i)
                {
                    Profile oldProfile = oldDevice.AvailableProfiles[i];
                    Profile newProfile = newDevice.AvailableProfiles[i];

                    // Update also rewrites the old profile in place when it differs, but that
                    // instance is discarded anyway once the list is rebuilt below.
                    changed = Update(oldProfile, newProfile);

                    // Stopping at the first difference keeps changed true; letting the loop go on
                    // would let a later equal pair reset it to false.
                    if (changed)
                    {
                        break;
                    }
                }

                if (!changed)
                {
                    return false;
                }
            }

            // Reached when counts differ or some pair differed; the whole list is replaced with
            // fresh copies so the old device never holds the new device's Profile objects.
            oldDevice.AvailableProfiles.Clear();

            foreach (Profile originalProfile in newDevice.AvailableProfiles)
            {
                Profile profileCopy = Copy(originalProfile);

                oldDevice.AvailableProfiles.Add(profileCopy);
            }

            return true;
        }

        /// <summary>
        /// Four cases: both null gives false; only the new one set copies it in; only the old one
        /// set clears it; both set updates the old instance field by field.
        /// </summary>
        internal static bool UpdateCurrentProfile(GsmDevice oldDevice, GsmDevice newDevice)
        {
            if (oldDevice.CurrentProfile == null)
            {
                if (newDevice.CurrentProfile == null)
                {
                    return false;
                }
                else
                {
                    oldDevice.CurrentProfile = Copy(newDevice.CurrentProfile);
                    return true;
                }
            }
            else
            {
                if (newDevice.CurrentProfile == null)
                {
                    oldDevice.CurrentProfile = null;
                    return true;
                }
                else
                {
                    // The existing Profile instance is kept and its fields overwritten, so
                    // references to it held elsewhere see the new values.
                    return Update(oldDevice.CurrentProfile, newDevice.CurrentProfile);
                }
            }
        }

        internal static bool UpdateNetworkRegistrationStatus(GsmDevice oldDevice, GsmDevice newDevice)
        {
            if (oldDevice.NetworkRegistrationStatus == newDevice.NetworkRegistrationStatus)
            {
                return false;
            }

            oldDevice.NetworkRegistrationStatus = newDevice.NetworkRegistrationStatus;
            return true;
        }

        /// <summary>
        /// Copies all eight SIM fields, including the attempt counters that the Update methods
        /// below handle apart from the rest.
        /// </summary>
        internal static Sim Copy(Sim original)
        {
            Sim copy = new Sim();

            copy.HomeOpId = original.HomeOpId;
            copy.IccId = original.IccId;
            copy.Imsi = original.Imsi;
            copy.Msisdn = original.Msisdn;
            copy.PinAttemptsRemaining = original.PinAttemptsRemaining;
            copy.PukAttemptsRemaining = original.PukAttemptsRemaining;
            copy.RequiresPin = original.RequiresPin;
            copy.Status = original.Status;

            return copy;
        }

        internal static bool UpdatePinAttemptsRemaining(Sim oldSim, Sim newSim)
        {
            if (oldSim.PinAttemptsRemaining == newSim.PinAttemptsRemaining)
            {
                return false;
            }

            oldSim.PinAttemptsRemaining = newSim.PinAttemptsRemaining;
            return true;
        }

        internal static bool UpdatePukAttemptsRemaining(Sim oldSim, Sim newSim)
        {
            if (oldSim.PukAttemptsRemaining == newSim.PukAttemptsRemaining)
            {
                return false;
            }

            oldSim.PukAttemptsRemaining = newSim.PukAttemptsRemaining;
            return true;
        }

        internal static bool UpdateStatus(Sim oldSim, Sim newSim)
        {
            // Identity and state fields form one group; PIN and PUK attempt counts are left out
            // here and tracked by their own methods, so a change in attempts alone returns false.
            if ((oldSim.Status == newSim.Status)
                && (oldSim.RequiresPin == newSim.RequiresPin)
                && (oldSim.HomeOpId == newSim.HomeOpId)
                && (oldSim.IccId == newSim.IccId)
                && (oldSim.Imsi == newSim.Imsi)
                && (oldSim.Msisdn == newSim.Msisdn))
            {
                return false;
            }

            oldSim.HomeOpId = newSim.HomeOpId;
            oldSim.IccId = newSim.IccId;
            oldSim.Imsi = newSim.Imsi;
            oldSim.Msisdn = newSim.Msisdn;
            oldSim.RequiresPin = newSim.RequiresPin;
            oldSim.Status = newSim.Status;

            return true;
        }

        /// <summary>
        /// Copies every network field, though the Update methods split them into roaming, signal
        /// strength, cell location and access technology groups.
        /// </summary>
        internal static Network Copy(Network original)
        {
            Network copy = new Network();

            copy.CarrierId = original.CarrierId;
            copy.CellId = original.CellId;
            copy.Lac = original.Lac;
            copy.Name = original.Name;
            copy.RadioAccessTechnology = original.RadioAccessTechnology;
            copy.RncId = original.RncId;
            copy.Roaming = original.Roaming;
            copy.SignalStrength = original.SignalStrength;
            copy.UtranId = original.UtranId;

            return copy;
        }

        internal static bool UpdateRoaming(Network oldNetwork, Network newNetwork)
        {
            if (oldNetwork.Roaming == newNetwork.Roaming)
            {
                return false;
            }

            oldNetwork.Roaming = newNetwork.Roaming;
            return true;
        }

        internal static bool UpdateSignalStrength(Network oldNetwork, Network newNetwork)
        {
            if (oldNetwork.SignalStrength == newNetwork.SignalStrength)
            {
                return false;
            }

            oldNetwork.SignalStrength = newNetwork.SignalStrength;
            return true;
        }

        internal static bool UpdateNetRegistrationData(Network oldNetwork, Network newNetwork)
        {
            // Cell ID, LAC, RNC ID and UTRAN ID change together as a location group; one differing
            // member is enough to copy all four.
            if ((oldNetwork.CellId == newNetwork.CellId)
                && (oldNetwork.Lac == newNetwork.Lac)
                && (oldNetwork.RncId == newNetwork.RncId)
                && (oldNetwork.UtranId == newNetwork.UtranId))
            {
                return false;
            }

            oldNetwork.CellId = newNetwork.CellId;
            oldNetwork.Lac = newNetwork.Lac;
            oldNetwork.RncId = newNetwork.RncId;
            oldNetwork.UtranId = newNetwork.UtranId;
            return true;
        }

        internal static bool UpdateRadioAccessTechnology(Network oldNetwork, Network newNetwork)
        {
            // Carrier ID and name are grouped with the access technology, so a change in any of
            // the three reports true and copies all three.
            if ((oldNetwork.RadioAccessTechnology == newNetwork.RadioAccessTechnology)
                && (oldNetwork.CarrierId == newNetwork.CarrierId)
                && (oldNetwork.Name == newNetwork.Name))
            {
                return false;
            }

            oldNetwork.CarrierId = newNetwork.CarrierId;
            oldNetwork.Name = newNetwork.Name;
            oldNetwork.RadioAccessTechnology = newNetwork.RadioAccessTechnology;
            return true;
        }

        internal static Connection Copy(Connection original)
        {
            Connection copy = new Connection();

            copy.DataDownload = original.DataDownload;
            copy.DataUpload = original.DataUpload;
            copy.State = original.State;

            return copy;
        }

        internal static bool UpdateState(Connection oldConnection, Connection newConnection)
        {
            if (oldConnection.State == newConnection.State)
            {
                return false;
            }

            oldConnection.State = newConnection.State;
            return true;
        }

        internal static bool UpdateDataTransfer(Connection oldConnection, Connection newConnection)
        {
            // Download and upload counters are one group; if only one differs, both are copied and
            // true is returned.
            if ((oldConnection.DataDownload == newConnection.DataDownload)
                && (oldConnection.DataUpload == newConnection.DataUpload))
            {
                return false;
            }

            oldConnection.DataDownload = newConnection.DataDownload;
            oldConnection.DataUpload = newConnection.DataUpload;
            return true;
        }

        internal static SmsHandler Copy(SmsHandler original)
        {
            SmsHandler copy = new SmsHandler();

            copy.MaxMessageNumber = original.MaxMessageNumber;
            copy.MessageCount = original.MessageCount;
            copy.Status = original.Status;

            return copy;
        }

        /// <summary>
        /// Message limit, message count and status are compared as one group, so a new message that
        /// only raises the count still reports a change.
        /// </summary>
        internal static bool UpdateStatus(SmsHandler oldSmsHandler, SmsHandler newSmsHandler)
        {
            if ((oldSmsHandler.MaxMessageNumber == newSmsHandler.MaxMessageNumber)
                && (oldSmsHandler.MessageCount == newSmsHandler.MessageCount)
                && (oldSmsHandler.Status == newSmsHandler.Status))
            {
                return false;
            }

            oldSmsHandler.MaxMessageNumber = newSmsHandler.MaxMessageNumber;
            oldSmsHandler.MessageCount = newSmsHandler.MessageCount;
            oldSmsHandler.Status = newSmsHandler.Status;

            return true;
        }

        internal static Profile Copy(Profile original)
        {
            Profile copy = new Profile();

            copy.Apn = original.Apn;
            copy.Dns1 = original.Dns1;
            copy.Dns2 = original.Dns2;
            copy.IpAddress = original.IpAddress;
            copy.Password = original.Password;
            copy.Security = original.Security;
            copy.User = original.User;
            copy.Wins = original.Wins;

            return copy;
        }

        /// <summary>
        /// Like the public Update methods, returns true only after copying all eight profile fields
        /// into the old profile. Address fields go through AreEqual, the others through ==.
        /// </summary>
        private static bool Update(Profile oldProfile, Profile newProfile)
        {
            if ((oldProfile.Apn == newProfile.Apn)
                && AreEqual(oldProfile.Dns1, newProfile.Dns1)
                && AreEqual(oldProfile.Dns2, newProfile.Dns2)
                && AreEqual(oldProfile.IpAddress, newProfile.IpAddress)
                && (oldProfile.Password == newProfile.Password)
                && (oldProfile.Security == newProfile.Security)
                && (oldProfile.User == newProfile.User)
                && AreEqual(oldProfile.Wins, newProfile.Wins))
            {
                return false;
            }

            oldProfile.Apn = newProfile.Apn;
            oldProfile.Dns1 = newProfile.Dns1;
            oldProfile.Dns2 = newProfile.Dns2;
            oldProfile.IpAddress = newProfile.IpAddress;
            oldProfile.Password = newProfile.Password;
            oldProfile.Security = newProfile.Security;
            oldProfile.User = newProfile.User;
            oldProfile.Wins = newProfile.Wins;

            return true;
        }

        /// <summary>
        /// Compares two addresses where either may be null. Example: both null gives true, one null
        /// gives false, and only when both are set does it reach Equals.
        /// </summary>
        private static bool AreEqual(IPAddress left, IPAddress right)
        {
            bool leftIsNull = (left == null);
            bool rightIsNull = (right == null);

            // This check comes before Equals because calling Equals on a null left address would
            // throw.
            if (leftIsNull != rightIsNull)
            {
                return false;
            }

            if (leftIsNull)
            {
                return true;
            }

            // IPAddress.Equals compares address values, so two separate instances holding the same
            // address count as equal.
            return left.Equals(right);
        }
    }
}
