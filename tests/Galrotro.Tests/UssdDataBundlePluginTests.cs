using System;
using System.Threading;
using Galrotro.Platform;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>The user's operator in the running program, as the plug-ins read it.</summary>
    public partial class MainProgramDomain
    {
        /// <summary>The user's operator (HKCU VF_PLMN), as OpcoData's VF_PLMN leaves it.</summary>
        public void OnNetwork(string plmn)
        {
            RegistryData.WriteVfUser("VF_PLMN", plmn);
        }
    }

    /// <summary>
    /// The USSD data-bundle plug-in (053) from its profile entry in the running program: it sends through the program's own
    /// remoting server (Utilities.RemotingInterface, which 083's QualaliaRemoting sets in the program), so it runs there.
    /// </summary>
    public partial class MainProgramTests
    {
        [Fact]
        public void UssdDataBundleSendsTheEntrysCodeAndShowsTheNetworksAnswerAsItsChoices()
        {
            MainProgramDomain program = running.Program;
            Assert.True(program.NetworkIsReady(running.Modem.State.Imsi));
            try
            {
                // A user on 62002: the entry's code "*125#" goes by USSD through the core to the modem, and the answer's
                // lines are the dialog's choices; the program's start returns when the dialog closes.
                program.OnNetwork("62002");
                var start = new Thread(() => program.StartOperatorProgram("BuyDataBundle")) { IsBackground = true };
                start.Start();
                Assert.True(SpinWait.SpinUntil(() => running.Modem.State.LastUssdRequest == "*125#", ProgramDomain.Wait), running.Modem.State.LastUssdRequest);
                // The stand-in network's answer "Unknown service code *125#": its number ("Unknown") is the choice's tag, the rest its text.
                Assert.True(SpinWait.SpinUntil(() => program.CloseWindowShowing("service code *125#") != null, ProgramDomain.Wait));
                Assert.True(start.Join(ProgramDomain.Wait));
            }
            finally
            {
                program.OnNetwork(Galrotro.Setup.Program.DefaultPlmn);
            }
        }
    }
}
