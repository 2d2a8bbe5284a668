using System;
using System.Text;
using Galrotro.DataAccessor;
using Galrotro.Platform;
using WisprHotspot;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The WISPr plug-ins as the core's WISPr roaming (082's WispRoaming) runs them: the operator profile's entry,
    /// loaded by file through 112's QualaliaPlugin, executed with the roaming's parameters, against the hotspot
    /// stand-in served at the profile's probe target.
    /// </summary>
    [Collection("InstalledEnvironment")]
    public class WisprPluginTests : IDisposable
    {
        /// <summary>The roaming's own names of the plug-in's actions and phases (WispRoaming.ActionType/ActionPhase).</summary>
        private enum ActionType { None, HttpGetArbitrary, HttpPostCredentials, HttpGetPolling, HttpGetLogoff }

        private enum ActionPhase { Success }

        private readonly HotspotServer hotspot;

        private readonly string probeTarget;

        private readonly string userAgent;

        public WisprPluginTests()
        {
            Galrotro.Setup.Program.Install(AppDomain.CurrentDomain.BaseDirectory, null);
            probeTarget = OpcoSettings.Profile.AlwaysBestConnected.Wispr.Arbitrary.Server;
            userAgent = OpcoSettings.Profile.AlwaysBestConnected.Wispr.UserAgent;
            hotspot = new HotspotServer(probeTarget, HotspotServer.DefaultAccountsFile);
            hotspot.Start();
        }

        public void Dispose()
        {
            hotspot.Dispose();
        }

        /// <summary>As WispRoaming.LoadAndExecuteWisprPlugin.</summary>
        private static object[] RunWispr(params object[] param)
        {
            QualaliaPlugin plugin = OpcoSettings.Profile.OpcoPlugins["Wispr"];
            if (plugin.State != Galrotro.Base.Contracts.L0PluginState.Active)
            {
                plugin.Activate();
            }

            return (object[])plugin.Execute(param, MisaliaSettings.Profile);
        }

        /// <summary>Probe, then post the credentials to the login URL the gateway names: the WISPr response code.</summary>
        private int LogIn(string userName, string password)
        {
            object[] redirect = RunWispr(ActionType.HttpGetArbitrary, probeTarget, 5000, userAgent, true);
            Assert.Equal(ActionPhase.Success, (ActionPhase)redirect[0]);
            object[] reply = RunWispr(ActionType.HttpPostCredentials, (string)redirect[2], 10000, userName, password, probeTarget, userAgent, true);
            Assert.Equal(ActionPhase.Success, (ActionPhase)reply[0]);
            if ((int)reply[1] == 50)
            {
                object[] logoff = RunWispr(ActionType.HttpGetLogoff, (string)reply[3], 10000, userAgent, true);
                Assert.Equal(150, (int)logoff[1]);
            }

            return (int)reply[1];
        }

        [Fact]
        public void WisprPlugInLogsInToTheHotspotWithRightCredentialsOnly()
        {
            Assert.Equal(100, LogIn("wispr@hotspot.test", "wrong"));
            Assert.Equal(50, LogIn("wispr@hotspot.test", "Wispr-Test-1"));
        }

        [Fact]
        public void UkWisprAuthPlugInMakesTheSimsHotspotPassword()
        {
            // As WispRoaming.GetWisprPasswordForUk, with the stand-in modem's SIM.
            QualaliaPlugin plugin = OpcoSettings.Profile.OpcoPlugins["UkWisprAuth"];
            if (plugin.State == Galrotro.Base.Contracts.L0PluginState.NotActivated)
            {
                plugin.Activate();
            }

            var p = new[] { new StringBuilder("001010123456789", 17), new StringBuilder(65) };
            Assert.Equal(0, (int)plugin.Execute(p, MisaliaSettings.Profile));

            Assert.Equal(50, LogIn("001010123456@hotspot.test", p[1].ToString()));
        }
    }
}
