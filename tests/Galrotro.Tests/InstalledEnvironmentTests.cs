using System;
using System.IO;
using Galrotro.Base.Contracts;
using Galrotro.DataAccessor;
using Galrotro.Platform;
using Galrotro.Serializer.MobileConnectProfile;
using Microsoft.Win32;
using Xunit;

// The classes share the user's registry and profile folder with the programs they start: Mono writes a registry key's
// whole values.xml, and two writers at once end in a sharing violation. They run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Galrotro.Tests
{
    /// <summary>
    /// The installed environment: the build lays the setup folder out in out/, the install step
    /// registers it, and the product's own code loads it.
    /// </summary>
    [Collection("InstalledEnvironment")]
    public class InstalledEnvironmentTests
    {
        private readonly string setupDirectory;

        public InstalledEnvironmentTests()
        {
            // out/, where the tests run, is the setup folder.
            setupDirectory = Galrotro.Setup.Program.Install(AppDomain.CurrentDomain.BaseDirectory, null)["SetupDirectory"];
        }

        [Fact]
        public void EnvironmentDataGivesTheInstalledOperatorAndLanguage()
        {
            EnvironmentData environment = EnvironmentData.GetInstance();

            Assert.Equal(setupDirectory, environment.FileSystem.SetupDirectory);
            Assert.Equal("00101", environment.Opco.VF_PLMN);
            Assert.Equal("Test", environment.Opco.VF_COUNTRY);
            Assert.Equal("Test Network", Opcos.List.GetFullPartnerName(environment.Opco.VF_PLMN));
            Assert.Equal(AccountType.Contract, environment.Opco.UserAccount);

            Assert.Equal("2057", environment.Languages.CurrentLanguage);
            Language language = Assert.Single(environment.Languages.ReadLanguages());
            Assert.Equal("English", language.Name);
            Assert.Contains("guest account", environment.Languages.ReadMessage(MessageID.GuestAccount).Text);
        }

        [Fact]
        public void ProfilesDataLoadsTheBaseProfilesAndSavesTheUserProfile()
        {
            IFileSystemData fileSystem = EnvironmentData.GetInstance().FileSystem;
            // A new user: the profile starts from the template of the setup folder.
            File.Delete(fileSystem.MobileConnectProfileFileName);

            ProfilesData.LoadBaseProfiles();

            Assert.Equal("00101", OpcoSettings.Profile.OpcoData.PLMN);
            Assert.Equal("Test Network", OpcoSettings.Profile.OpcoData.PartnerName);
            Assert.True(MisaliaSettings.Profile.Notification.IsProperty("AskBeforeStartingApnChecker"));

            MisaliaSettings.Save();

            var saved = (MobileConnectProfile)Tools.Deserialize(fileSystem.MobileConnectProfileFileName, new MobileConnectProfileSerializer(), new MobileConnectProfile(), true);
            Assert.True(saved.Notification.ReadProperty("AskBeforeStartingApnChecker", false));
        }

        [Fact]
        public void MarketSegmentWithoutItsFolderIsNotKept()
        {
            IOpcoData opco = EnvironmentData.GetInstance().Opco;
            // As the program's start (063's StartUp) prepares the profile's programs.
            MisaliaSettings.Profile.UserButtons.Prepare(Resources.Strings.ResourceManager, Resources.Images.ResourceManager, OpcoSettings.Profile, "Galrotro");
            // The setup's segment (HKLM) and the user's (HKCU) name a folder that the operator's has not.
            Registry.SetValue("HKEY_LOCAL_MACHINE\\" + CommonStrings.RegistryKeyMisaliaMarketSegment, opco.VF_PLMN, "Missing");
            opco.WriteMarketSegment(opco.VF_PLMN, "Missing");
            try
            {
                MisaliaSettings.ReadProfile(EnvironmentData.GetInstance().FileSystem.MobileConnectProfileFileName);

                Assert.Equal(string.Empty, opco.MarketSegment);
            }
            finally
            {
                Registry.LocalMachine.OpenSubKey(CommonStrings.RegistryKeyMisaliaMarketSegment, true).DeleteValue(opco.VF_PLMN);
                opco.WriteMarketSegment(opco.VF_PLMN, string.Empty);
            }
        }
    }
}
