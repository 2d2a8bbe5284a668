using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Galrotro.View.Shared;
using QUALALIA.InstanceProvider.Impl;
using QuickstartModem;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The advanced window's Prepay page as its ribbon tab selects it: 095's PrepayPresenter and CustomizedView on 094's
    /// PrepayModel, which lists the operator profile's programs for the page; a button runs its program through the
    /// connection check and the core (082's QualaliaProgramStart: the operator's CheckBalance sends the profile's
    /// Balance request, 112's Balance, whose USSD answer the core hands back to it to show).
    /// </summary>
    public partial class MainProgramDomain
    {
        /// <summary>The texts of the Prepay page's buttons (095's CustomViewLabel), and a click on the one showing
        /// <paramref name="text"/>.</summary>
        public string[] ClickPrepayButton(string text)
        {
            Control page = ShowAdvancedPage("PrepayTab", "PrepayPresenter");
            return OnGui(() =>
            {
                Control[] labels = Controls(page).Where(control => control.GetType().Name == "CustomViewLabel").ToArray();
                Control label = labels.FirstOrDefault(control => control.Text == text);
                if (label != null)
                {
                    typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(label, new object[] { EventArgs.Empty });
                }

                return labels.Select(control => control.Text).ToArray();
            });
        }

        public string PrepayTabCaption()
        {
            return OnGui(() => ObjectFactory.GetObject<Toolbar>("Toolbar").Ribbon.Tabs["PrepayTab"].Caption);
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void ThePrepayPagesCheckBalanceAsksTheModemByUssdAndShowsTheAnswer()
        {
            MainProgramDomain program = running.Program;
            ModemServer modem = running.Modem;
            decimal balance = modem.State.Balance;
            Assert.True(program.NetworkIsReady(modem.State.Imsi));
            modem.State.Balance = 47.11m;
            try
            {
                // The profile's CheckBalance on the page: the profile's Balance code "*100#" reaches the modem.
                string[] buttons = null;
                Assert.True(SpinWait.SpinUntil(() => (buttons = program.ClickPrepayButton("Check your balance")).Contains("Check your balance"), ProgramDomain.Wait), string.Join(" / ", buttons));
                Assert.True(SpinWait.SpinUntil(() => modem.State.LastUssdRequest == "*100#", ProgramDomain.Wait), modem.State.LastUssdRequest);
                // The network's answer shows as the balance (the message BalarceCheckPopup).
                string shown = null;
                Assert.True(SpinWait.SpinUntil(() => (shown = program.CloseWindowShowing("Your balance is 47.11")) != null, ProgramDomain.Wait));
                Assert.StartsWith("Balance|", shown);
                // The tab's caption, the operator profile's CustomViewName, resolved from its resource key.
                Assert.Equal("Prepay", program.PrepayTabCaption());
            }
            finally
            {
                modem.State.Balance = balance;
                program.ShowStandardWindow();
            }
        }
    }
}
