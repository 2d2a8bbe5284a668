using System;
using System.Linq;
using System.Threading;
using QuickstartModem;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>SendSMS from its profile entry, in a plug-in host beside the program running against the stand-in modem.</summary>
    [Collection("InstalledEnvironment")]
    public class SendSmsPluginTests : IClassFixture<RunningProgram>
    {
        private readonly RunningProgram running;

        private readonly AppDomain host = AppDomain.CreateDomain("plug-in host", null, AppDomain.CurrentDomain.SetupInformation);

        private readonly PluginHost plugins;

        public SendSmsPluginTests(RunningProgram running)
        {
            this.running = running;
            plugins = (PluginHost)host.CreateInstanceAndUnwrap(typeof(PluginHost).Assembly.FullName, typeof(PluginHost).FullName);
        }

        // The plug-in host domain is not unloaded: unloading finalizes its forms' X11 buffers, which ends Mono's runner.

        [Fact]
        public void SendSmsSendsTheEntrysMessageThroughVmcapiToTheModem()
        {
            Assert.True(running.Program.NetworkIsReady(running.Modem.State.Imsi));

            // The entry's parameter "+4410200:BALANCE": number and message, sent through the program's local API and the core.
            Assert.Equal("Galrotro.Plugin.SendSms.Plugin", plugins.StartProgram("SendSMS"));

            Assert.True(SpinWait.SpinUntil(() => running.Modem.State.SentMessages.Any(m => m.Phone == "+4410200"), ProgramDomain.Wait));
            Assert.Equal("BALANCE", running.Modem.State.SentMessages.Last(m => m.Phone == "+4410200").Content);
        }
    }
}
