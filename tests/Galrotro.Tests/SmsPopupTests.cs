using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Core.CoreInstanceProvider;
using QuickstartModem;
using Xunit;

namespace Galrotro.Tests
{
    public partial class MainProgramDomain
    {
        /// <summary>The new SMS the core counts on the modem (ISmsIndicator, as 105's toolbar reads it).</summary>
        public int NumberOfNewSms()
        {
            return CoreInstanceProvider.Instance.GetInstanceOf<ISmsIndicator>().NumberOfNewSms;
        }

        /// <summary>The texts of the open new-SMS windows (072's SmsNotification, shown by 067's SmsHandler).</summary>
        public string[] NewSmsWindows()
        {
            return (string[])mainForm.Invoke((Func<string[]>)(() => OpenForms()
                .Where(form => form.GetType().Name == "SmsNotification" && form.Visible)
                .Select(form => string.Join("|", Texts(form))).ToArray()));
        }
    }

    /// <summary>An SMS that the stand-in modem receives, through the Quick Start SDK (085), the core's SMS manager and
    /// 117's SMS store to 067's SmsHandler, whose lookup follows the program's poll.</summary>
    public partial class MainProgramTests
    {
        [Fact]
        public void AnSmsTheModemReceivesReachesTheCoreAndWithoutTheJetStoreNoNewSmsWindowOpens()
        {
            MainProgramDomain program = running.Program;
            ModemState modem = running.Modem.State;
            Assert.True(program.NetworkIsReady(modem.Imsi));
            modem.ReceiveSms("+4410999", "Hello from the test network");
            // The SDK reads the modem's inbox and the core counts the new SMS.
            Assert.True(SpinWait.SpinUntil(() => program.NumberOfNewSms() == 1, ProgramDomain.Wait));
            // The core stores it through 117's SmsContactServer, from whose orders the SmsHandler's lookup shows the new-SMS
            // window. Mono has no OleDb (the Jet store): the store fails, the core logs it and leaves the SMS on the modem,
            // and the lookup, which finds no store, shows nothing; the program runs on.
            Thread.Sleep(5000);
            Assert.Empty(program.NewSmsWindows());
            Assert.Contains(modem.Inbox, sms => sms.Phone == "+4410999");
            Assert.NotEmpty(program.Texts());
        }
    }
}
