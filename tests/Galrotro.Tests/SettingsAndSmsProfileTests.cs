/*
 * Reads settings and the SMS profile from what the install step puts in place; the constructor
 * installs into the base directory before each test. The first test checks fixed Intern values.
 * The second deletes the user's SMS profile so that reading starts from the template. It then
 * saves a custom service-centre number and an auto-forward number and reads them back. Last, it
 * clears the custom flag to see the number drop.
 */
using System;
using System.IO;
using Galrotro.DataAccessor;
using Galrotro.Platform;
using Galrotro.SettingsManager;
using Galrotro.SmsProfileManager;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// Sharing the collection with the reporting tests keeps the installs from running at the same
    /// time.
    /// </summary>
    [Collection("InstalledEnvironment")]
    public class SettingsAndSmsProfileTests
    {
        public SettingsAndSmsProfileTests()
        {
            Galrotro.Setup.Program.Install(AppDomain.CurrentDomain.BaseDirectory, null);
        }

        [Fact]
        public void SettingsGiveTheInternTimingsOfTheSetupFolder()
        {
            Internals intern = Settings.GetSettings.Intern;

            // These values come from the settings the setup folder provides, so editing that file
            // changes what these assertions expect.
            Assert.Equal(30, intern.WaitSimReady);
            Assert.Equal(60, intern.CheckForOpcofileChanged);
            Assert.Equal("Local Area,LAN,1394,", intern.WlanStopList);
            Assert.Equal(256, intern.WwanIdleThreshold);
            // Read to its end: the file lists no VPN client.
            Assert.Empty(Settings.GetSettings.GetVpnClientSettingsList("CheckPoint"));
        }

        [Fact]
        public void SavedSmsProfileKeepsOnlyACustomServiceCentre()
        {
            // A new user: the profile starts from the template of the setup folder.
            File.Delete(EnvironmentData.GetInstance().FileSystem.SmsProfileFileName);
            SmsProfile profile = SmsSettings.Read();
            Assert.Equal("00101", profile.SmsServiceCenter.HomeOpId);
            Assert.False(profile.SmsServiceCenter.IsCustom);

            profile.SmsServiceCenter.IsCustom = true;
            profile.SmsServiceCenter.Phone = "+447785016005";
            profile.SmsInbox.AutoForwardPhone = "+447700900123";
            // Each Save is followed by a fresh Read, so the checks see what Save stored rather
            // than the object held in memory.
            SmsSettings.Save(profile);
            SmsProfile read = SmsSettings.Read();
            Assert.True(read.SmsServiceCenter.IsCustom);
            Assert.Equal("+447785016005", read.SmsServiceCenter.Phone);
            Assert.Equal("+447700900123", read.SmsInbox.AutoForwardPhone);

            // A number the user did not set gives way to the operator's, which has none.
            read.SmsServiceCenter.IsCustom = false;
            SmsSettings.Save(read);
            Assert.Equal(string.Empty, SmsSettings.Read().SmsServiceCenter.Phone);
        }
    }
}
