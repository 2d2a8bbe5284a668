using System;
using System.IO;
using Galrotro.Core.Contracts;
using Galrotro.Core.CoreInstanceProvider;
using Galrotro.DataAccessor;
using Galrotro.Platform;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The Global WiFi service as the GUI asks the core for it: the core loads the plug-in from Bin\ only where the
    /// operator's profile allows the feature. Each case runs in a program (application domain) of its own, as the
    /// core reads the operator's switch once.
    /// </summary>
    [Collection("InstalledEnvironment")]
    public class GlobalWifiTests
    {
        public class Program : MarshalByRefObject
        {
            public bool GlobalWifiIsAllowed(bool operatorAllows)
            {
                Galrotro.Setup.Program.Install(AppDomain.CurrentDomain.BaseDirectory, null);
                ((OPCO.CommonGuiSettings)OpcoSettings.Profile.Misc).GlobalWiFi = operatorAllows;
                return CoreInstanceProvider.Instance.GetInstanceOf<IL2GlobalWifi>().IsAllowed();
            }
        }

        private static bool GlobalWifiIsAllowed(bool operatorAllows)
        {
            // The program's folder ends with a separator, as the loader expects (the runner's may not).
            var setup = AppDomain.CurrentDomain.SetupInformation;
            setup.ApplicationBase = setup.ApplicationBase.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            AppDomain program = AppDomain.CreateDomain("program", null, setup);
            try
            {
                return ((Program)program.CreateInstanceAndUnwrap(typeof(Program).Assembly.FullName, typeof(Program).FullName)).GlobalWifiIsAllowed(operatorAllows);
            }
            finally
            {
                AppDomain.Unload(program);
            }
        }

        [Fact]
        public void PlugInIsLoadedByFileOnlyWhereTheOperatorAllowsIt()
        {
            Assert.True(GlobalWifiIsAllowed(true));
            Assert.False(GlobalWifiIsAllowed(false));
        }
    }
}
