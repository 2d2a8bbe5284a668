/*
 * Loads, caches and saves a per-user SMS profile, combining the stored XML file with operator
 * (opco) settings and environment data. Read() and Save() both take a named system mutex so that
 * two processes never touch the profile file at the same time. Read() also builds the
 * window-location helper that ReadLocation and SaveLocation use, so Read() must have run, directly
 * or through Profile, before those are called. The cached profile is reset to null when a read
 * fails, so the next Profile access tries again.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Serializer.SmsProfile;
using Galrotro.SmsProfileManager;

namespace Galrotro.DataAccessor 
{
    public static class SmsSettings
    {
        #region Fields
        static Logger lg = Diagnostic.Logger;
        static IOpcoData od = EnvironmentData.GetInstance().Opco;
        static IFileSystemData fd = EnvironmentData.GetInstance().FileSystem;
        static IOperatingSystemData os = EnvironmentData.GetInstance().OperatingSystem;
        const string SmsProfileName = "SmsProfile.XML";
        const string SmsSettingsMutex = "Galrotro.Data.SmsSettings";
        const int SkipIndianIMSI = 7;
        #endregion

        #region Properties
        /// <summary>
        /// Getter only property that indicates whether or not SMS
        /// will be allowed for this platform and opco -- very important
        /// </summary>
        public static bool SmsAllowed
        {
            get
            {
                string productCode = EnvironmentData.GetInstance().Product.ProductCode;
                // True only when the opco profile enables SMS and either the operating system
                // reports SMS installed or the installer reports the "SMS" feature available for
                // this product code.
                return OpcoSettings.Profile.Features.SMS && (os.IsSMSInstalled || MsiInstall.IsFeatureAvailable(productCode, "SMS"));
            }
        }

        static SmsProfile profile;
        public static SmsProfile Profile
        {
            get
            {
                // Lazy load: the file is read on first access only, and again after Reload() or
                // after a failed read cleared the field.
                if (profile == null)
                {
                    profile = Read();
                }
                return profile;
            }
        }

        public static string SMSC
        {
            get
            {
                // Reads the field directly rather than through Profile, so a profile must already
                // have been loaded.
                string sms = profile.SmsServiceCenter.Phone;
                // When the opco country is "India", an empty SMSC is returned whatever the profile
                // holds.
                if (od.VF_COUNTRY == "India")
                {
                    sms = string.Empty;
                }
                lg.Log(TraceLevel.Verbose, "SMSC: Profile=" + profile.SmsServiceCenter + ";SMSC=" + sms);
                return sms;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Read the SMS profile fresh from the file
        /// </summary>
        public static void Reload()
        {
            profile = Read();
        }
        public static SmsProfile Read()
        {
            Mutex globalMutex = null;
            try
            {
                bool isInitiallyOwned = true;
                bool aquired = false;

                // The mutex name is system-wide, so it is shared with other processes. When this
                // call creates the mutex, the thread already owns it. When the mutex already
                // existed, the thread waits below until it is free.
                globalMutex = new Mutex(isInitiallyOwned, SmsSettingsMutex, out aquired); // for both processes
                if (!isInitiallyOwned || !aquired)
                {
                    globalMutex.WaitOne();
                }

                profile = new SmsProfile();

                SmsProfileSerializer smsSerializer = new SmsProfileSerializer();
                string templateSmsProfile;

                // With no user file, the template is used and LeaveCopyOnSIM comes from the opco.
                // If the template is also missing, the default-constructed profile is kept.
                if (!File.Exists(fd.SmsProfileFileName))
                {
                    templateSmsProfile = fd.TemplatesDirectory + SmsProfileName;
                    if (File.Exists(templateSmsProfile))
                    {
                        lg.Log(TraceLevel.Info, "ReadSmsSettings template: " + templateSmsProfile);
                        profile = Tools.Deserialize(templateSmsProfile, smsSerializer, profile, true) as SmsProfile;

                        profile.SmsInbox.LeaveCopyOnSIM = OpcoSettings.Profile.SmsData.LeaveCopyOnSIM;
                        
                        lg.Log(TraceLevel.Info, "ReadSmsSettings LeaveCopyOnSIM=" + profile.SmsInbox.LeaveCopyOnSIM);
                    }
                }
                else
                {
                    profile = Tools.Deserialize(fd.SmsProfileFileName, smsSerializer, profile, false) as SmsProfile;
                }

                // reverse save windows locs to internal profile object
                profile.WindowsLocs.SaveScreenResolution();
                // Rebuilds the location helper on every read so it always wraps the profile's
                // current window settings.
                windowsSettings = profile.WindowsLocs;
                preferredLocation = new PreferredLocation(fd.SmsProfileFileName, windowsSettings);

                profile.SmsServiceCenter.HomeOpId = od.VF_PLMN;
                // Example: an opco prefix "+31" and number "654000000" give "+31654000000".
                string opcoSmsc = OpcoSettings.Profile.OpcoData.SmscPhonePrefix + OpcoSettings.Profile.OpcoData.SmscPhoneNumber;
                // An empty SMSC takes the opco value. A non-empty one is still replaced unless it
                // is marked custom, so only custom numbers survive a read.
                if (string.IsNullOrEmpty(profile.SmsServiceCenter.Phone))
                {
                    profile.SmsServiceCenter.Phone = opcoSmsc;
                    lg.Log(TraceLevel.Warning, "ReadSmsSettings: new SMSC=" + opcoSmsc);
                }
                else if (!profile.SmsServiceCenter.IsCustom)
                {
                    profile.SmsServiceCenter.Phone = opcoSmsc;
                }

                // check validity period
                if (profile.SmsMessages.MessageValidity > OpcoSettings.Profile.SmsData.MaximumMessageValidity)
                {
                    profile.SmsMessages.MessageValidity = OpcoSettings.Profile.SmsData.MaximumMessageValidity;
                }
                
                lg.Log(System.Diagnostics.TraceLevel.Verbose, "ReadSmsSettings: " + profile);
                return profile;
            }
            catch (Exception ex)
            {
                lg.Log(System.Diagnostics.TraceLevel.Error, ex, "ReadSmsSettings");
                // Clears the cache so the next Profile access retries the read instead of keeping
                // a partial profile.
                profile = null;
                throw new OneParamException("ReadSmsSettings", MessageID.FileReadError, fd.SmsProfileFileName);
            }
            finally
            {
                if (globalMutex != null)
                {
                    // Runs on both the success and the failure path, so the mutex taken above is
                    // always released.
                    globalMutex.ReleaseMutex();
                    globalMutex = null;
                }
            }
        }

        /// <summary>
        /// Writes the given profile to the user file under the same cross-process mutex as Read().
        /// The cached profile is not replaced, so callers use Reload() to pick up the saved state.
        /// </summary>
        public static void Save(SmsProfile smsSettings)
        {
            Mutex globalMutex = null;
            try
            {
                // Captures the screen resolution into the window settings before serialisation,
                // and outside the lock.
                smsSettings.WindowsLocs.SaveScreenResolution();

                bool isInitiallyOwned = true;
                bool aquired = false;

                globalMutex = new Mutex(isInitiallyOwned, SmsSettingsMutex, out aquired); // for both processes
                if (!isInitiallyOwned || !aquired)
                {
                    globalMutex.WaitOne();
                }
                SmsProfileSerializer smsSerializer = new SmsProfileSerializer();
                Tools.Serialize(fd.SmsProfileFileName, smsSerializer, smsSettings);
            }
            catch (Exception ex)
            {
                lg.Log(System.Diagnostics.TraceLevel.Error, ex, "SaveSmsSettings");
                // Any serialisation failure is logged and rethrown as a file-write error naming
                // the profile path.
                throw new OneParamException("SaveSmsSettings", MessageID.FileWriteError, fd.SmsProfileFileName);
            }
            finally
            {
                if (globalMutex != null)
                {
                    globalMutex.ReleaseMutex();
                    globalMutex = null;
                }
            }

        }
        #endregion

        #region Location Methods
        static PreferredLocation preferredLocation;
        static WindowsSettings windowsSettings;
        /// <summary>
        /// Delegates to the helper built by the most recent Read().
        /// </summary>
        public static Location ReadLocation(Galrotro.Base.Contracts.Location loc)
        {
            return preferredLocation.Read(loc);
        }

        public static void SaveLocation(Location loc)
        {
            preferredLocation.Save(loc);
        }
        #endregion

        internal static void InitializeFromOpco(Galrotro.LogEngine.Tracer tracer)
        {
            try
            {
                // Going through Profile loads the file if needed; the opco value then overrides
                // whatever the file held for LeaveCopyOnSIM.
                Profile.SmsInbox.LeaveCopyOnSIM = OpcoSettings.Profile.SmsData.LeaveCopyOnSIM;
                tracer.WriteTraceLine("LeaveCopyOnSIM=" + profile.SmsInbox.LeaveCopyOnSIM, new object[0]);
            }
            catch (Exception ex)
            {
                // Failures are only logged and not rethrown, so the caller continues even when the
                // profile could not be loaded.
                lg.Log(TraceLevel.Error, ex, "InitializeFromOpco");
            }
        }
    }
}
