using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.View.Shared;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The advanced window's Shortcuts page (126's Presenter on 095's ShortcutsView over 057's ShortcutModel): the operator
    /// profile's programs with their "show as shortcut" box, which places them on the shortcut bar under the page.
    /// </summary>
    public partial class MainProgramDomain
    {
        /// <summary>A click on the Shortcuts page's control <paramref name="type"/> of the program <paramref name="text"/>:
        /// its "show as shortcut" box (CheckBox) or, with its box ticked, its shortcut on the advanced window's bar
        /// (017's ProgramShortcut); the programs the page lists then ticked, and those on the bar.</summary>
        public string[] ClickOnShortcutPage(string text, string type)
        {
            Control page = ShowAdvancedPage("ShortcutsRibbonTab", "ShortcutPresenter");
            return OnGui(() =>
            {
                Form window = page.FindForm();
                Control[] bar = Controls(window).Where(control => control.GetType().Name == "ProgramShortcut").ToArray();
                Control target = type == "CheckBox"
                    ? Controls(page).OfType<OrderedListItem<IProgram>>().FirstOrDefault(row => row.Text == text)?.Controls.OfType<CheckBox>().Single()
                    : bar.FirstOrDefault(control => control.Text == text);
                if (target != null)
                {
                    typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { EventArgs.Empty });
                }

                return Controls(page).OfType<OrderedListItem<IProgram>>().Where(row => row.Checked).Select(row => "page:" + row.Text)
                    .Concat(Controls(window).Where(control => control.GetType().Name == "ProgramShortcut").Select(control => "bar:" + control.Text)).ToArray();
            });
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void TheShortcutPageListsBalanceBySmsWhoseShortcutUnderItSendsTheProfilesMessage()
        {
            MainProgramDomain program = running.Program;
            try
            {
                Assert.True(program.NetworkIsReady(running.Modem.State.Imsi));
                // The profile's shortcut, listed ticked on the page and shown on the bar under it.
                Assert.Equal(new[] { "page:Balance by SMS", "bar:Balance by SMS" }, program.ClickOnShortcutPage("", "CheckBox").Intersect(new[] { "page:Balance by SMS", "bar:Balance by SMS" }));
                int sent = running.Modem.State.SentMessages.Count(m => m.Phone == "+4410200");
                program.ClickOnShortcutPage("Balance by SMS", "ProgramShortcut");
                Assert.True(SpinWait.SpinUntil(() => running.Modem.State.SentMessages.Count(m => m.Phone == "+4410200") > sent, ProgramDomain.Wait));
                Assert.Equal("BALANCE", running.Modem.State.SentMessages.Last(m => m.Phone == "+4410200").Content);
            }
            finally
            {
                program.ShowStandardWindow();
            }
        }
    }
}
