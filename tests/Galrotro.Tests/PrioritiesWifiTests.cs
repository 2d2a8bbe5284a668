using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.View.Shared;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The priorities dialog's Wi-Fi rows: 015's PrioritiesViewPresenter hands its WLAN logic (094's WlanLogicModel) to
    /// 101's connections model, which lists the core's saved Wi-Fi profiles under the preferred and the other Wi-Fi row;
    /// a profile's double click opens the WLAN logic's profile editor.
    /// </summary>
    public partial class MainProgramDomain
    {
        /// <summary>The priorities dialog opened, each Wi-Fi row clicked and its profiles read ("preferred|profile",
        /// "other|profile"), and a double click on the profile <paramref name="name"/>: the profile editor that opens is
        /// cancelled ("editor" added); then the profile <paramref name="deleted"/> selected and the dialog's Delete
        /// clicked, the rows read again, and the dialog closed.</summary>
        public string[] EditWlanProfileFromPriorities(string name, string deleted)
        {
            ClickTool("Application.Priorities");
            Form dialog = WaitForForm("PrioritiesForm");
            try
            {
                var profiles = new Dictionary<string, Control>();
                Func<string[]> listed = () => OnGui(() => ControlsOf(dialog).OfType<OrderedListItem<IL0RankModule>>()
                    .Where(row => row.Item.ModuleType == RankModuleType.PreferredWLAN || row.Item.ModuleType == RankModuleType.OtherWLAN).ToArray()
                    .SelectMany(row =>
                    {
                        Click(row);
                        Control[] shown = row.Controls.Cast<Control>().Where(c => c.GetType().Name == "ConnectionProfileControl").ToArray();
                        Array.ForEach(shown, c => profiles[c.Text] = c);
                        return shown.Select(c => (row.Item.ModuleType == RankModuleType.PreferredWLAN ? "preferred|" : "other|") + c.Text);
                    }).ToArray());
                string[] before = listed();
                if (!profiles.ContainsKey(name) || !profiles.ContainsKey(deleted))
                {
                    return before;
                }

                mainForm.BeginInvoke((Action)(() => typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(profiles[name], new object[] { EventArgs.Empty })));
                PressWlanButton(WaitForForm("CreateOrEditWlanProfile"), "btnCancel");
                OnGui(() =>
                {
                    RaiseClick(profiles[deleted]);
                    ControlsOf(dialog).OfType<Button>().Single(button => button.Text == "Delete").PerformClick();
                    return 0;
                });
                string[] after = before;
                SpinWait.SpinUntil(() => (after = listed()).Length < before.Length, Wait);
                return before.Concat(new[] { "editor" }).Concat(after).ToArray();
            }
            finally
            {
                OnGui(() => { dialog.Close(); return 0; });
            }
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void SavedWiFiProfilesAreListedUnderTheirWiFiRowsOfThePrioritiesDialogAndADoubleClickOpensTheEditor()
        {
            MainProgramDomain program = running.Program;
            Assert.True(program.NetworkIsReady(running.Modem.State.Imsi));
            Assert.True(program.PlugInWlanAdapter(true));
            try
            {
                program.SaveWlanProfile("Galrotro Office", "office-key-2026", false);
                program.SaveWlanProfile("Corner Cafe", "espresso-please");
                // The other network's profile: its double click opens the editor as a preferred one's does; Delete
                // removes the selected preferred one.
                Assert.Equal(new[] { "preferred|Corner Cafe", "other|Galrotro Office", "editor", "other|Galrotro Office" },
                    program.EditWlanProfileFromPriorities("Galrotro Office", "Corner Cafe"));
            }
            finally
            {
                program.ForgetWlanNetworks("Galrotro Office", "Corner Cafe");
                Assert.True(program.PlugInWlanAdapter(false));
            }
        }
    }
}
