using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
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
        /// <summary>The Shortcuts page shown and a click on the shortcut <paramref name="text"/> on the advanced window's bar
        /// under it (017's ProgramShortcut; none for an empty text); the programs the page lists ticked, and those on the bar.</summary>
        public string[] ClickOnShortcutPage(string text)
        {
            Control page = ShowAdvancedPage("ShortcutsRibbonTab", "ShortcutPresenter");
            return OnGui(() =>
            {
                Form window = page.FindForm();
                Control target = Controls(window).FirstOrDefault(control => control.GetType().Name == "ProgramShortcut" && control.Text == text);
                if (target != null)
                {
                    typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { EventArgs.Empty });
                }

                return Controls(page).OfType<OrderedListItem<IProgram>>().Where(row => row.Checked).Select(row => "page:" + row.Text)
                    .Concat(Controls(window).Where(control => control.GetType().Name == "ProgramShortcut").Select(control => "bar:" + control.Text)).ToArray();
            });
        }

        /// <summary>The rows of the Shortcuts page's list and of the priorities dialog's, each marked "(cut)" unless it is in
        /// sight whole, within every control around it.</summary>
        public string[][] ListRowsInSight()
        {
            Control page = ShowAdvancedPage("ShortcutsRibbonTab", "ShortcutPresenter");
            string[][] rows = { OnGui(() => RowsInSight(Controls(page).OfType<ListItem<IProgram>>())), null };
            WithPrioritiesDialog(form => rows[1] = RowsInSight(Controls(form).OfType<ListItem<IL0RankModule>>()));
            return rows;
        }

        /// <summary>The Shortcuts page's New clicked ("Shortcut settings", 095's ShortcutSettingsProgram), then its Cancel:
        /// the programs the page lists before and after, and whether the dialog closed (else it is closed here).</summary>
        public string[][] CancelNewProgram()
        {
            Control page = ShowAdvancedPage("ShortcutsRibbonTab", "ShortcutPresenter");
            Func<string[]> rows = () => OnGui(() => Controls(page).OfType<ListItem<IProgram>>().Select(row => row.Text).ToArray());
            string[] before = rows();
            ClickTool("ShortcutsRibbonTab.Shortcuts.New");
            Form dialog = WaitForForm("ShortcutSettingsProgram");
            dialog.Invoke((Action)((Button)Field(dialog, "btnCancel")).PerformClick);
            bool closed = SpinWait.SpinUntil(() => !OnGui(() => dialog.Visible), Wait);
            if (!closed)
            {
                OnGui(() => { dialog.Close(); return 0; });
            }

            return new[] { before, rows(), new[] { closed.ToString() } };
        }

        /// <summary>The Shortcuts page's list updated with a program of the user's (this assembly, an executable) before the
        /// profile's programs, then with the profile's programs again, as a program added or deleted updates it: each time the
        /// first row's program and whether its settings button is enabled.</summary>
        public string[] FirstRowAfterTheListChanges()
        {
            Control page = ShowAdvancedPage("ShortcutsRibbonTab", "ShortcutPresenter");
            return OnGui(() =>
            {
                Control view = Controls(page).First(control => control.GetType().Name == "ShortcutsView");
                Func<OrderedListItem<IProgram>> first = () => Controls(page).OfType<OrderedListItem<IProgram>>().First();
                IProgram[] programs = Controls(page).OfType<OrderedListItem<IProgram>>().Select(row => row.Item).ToArray();
                var executable = (IProgram)Activator.CreateInstance(Type.GetType("Galrotro.BusinessLogic.Program, Galrotro.Core.Internals"), GetType().Assembly.Location);
                MethodInfo update = view.GetType().GetMethod("UpdateProgramList");
                update.Invoke(view, new object[] { new[] { executable }.Concat(programs).ToArray() });
                string withExecutable = first().Text + ":" + first().IsButtonEnabled;
                update.Invoke(view, new object[] { programs });
                return new[] { withExecutable, first().Text + ":" + first().IsButtonEnabled };
            });
        }

        private static string[] RowsInSight(IEnumerable<Control> rows)
        {
            return rows.Select(row =>
            {
                Rectangle seen = row.RectangleToScreen(row.ClientRectangle);
                for (Control parent = row.Parent; parent != null; parent = parent.Parent)
                {
                    seen.Intersect(parent.RectangleToScreen(parent.ClientRectangle));
                }

                return row.Text + (seen.Size == row.Size ? string.Empty : " (cut)");
            }).ToArray();
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void TheShortcutPageAndThePrioritiesDialogShowEveryRowOfTheirListsWhole()
        {
            MainProgramDomain program = running.Program;
            try
            {
                string[][] rows = program.ListRowsInSight();
                Assert.Equal(new[] { "Data bundles", "Balance by SMS", "Balance" }, rows[0]);
                Assert.True(rows[1].Length > 3, string.Join(",", rows[1]));
                Assert.DoesNotContain(rows[1], row => row.EndsWith("(cut)"));
            }
            finally
            {
                program.ShowStandardWindow();
            }
        }

        [Fact]
        public void ARowTheShortcutPageGivesAnotherProgramEnablesItsSettingsButtonAfterThatProgram()
        {
            try
            {
                Assert.Equal(new[] { "Galrotro:True", "Data bundles:False" }, running.Program.FirstRowAfterTheListChanges());
            }
            finally
            {
                running.Program.ShowStandardWindow();
            }
        }

        [Fact]
        public void TheShortcutSettingsDialogsCancelClosesItAndAddsNoProgram()
        {
            try
            {
                string[][] result = running.Program.CancelNewProgram();
                Assert.Equal("True", result[2][0]);
                Assert.Equal(result[0], result[1]);
            }
            finally
            {
                running.Program.ShowStandardWindow();
            }
        }

        /// <summary>The shortcut's plug-in creates a VMCAPI in the program's process, whose assembly resolver then serves the
        /// whole process: a window created after it (Options, whose resources' lookup asks for satellite assemblies) opens.</summary>
        [Fact]
        public void TheShortcutPageListsBalanceBySmsWhoseShortcutUnderItSendsTheProfilesMessageAndOptionsOpensAfterIt()
        {
            MainProgramDomain program = running.Program;
            try
            {
                Assert.True(program.NetworkIsReady(running.Modem.State.Imsi));
                // The profile's shortcut, listed ticked on the page and shown on the bar under it.
                Assert.Equal(new[] { "page:Balance by SMS", "bar:Balance by SMS" }, program.ClickOnShortcutPage(string.Empty).Intersect(new[] { "page:Balance by SMS", "bar:Balance by SMS" }));
                int sent = running.Modem.State.SentMessages.Count(m => m.Phone == "+4410200");
                program.ClickOnShortcutPage("Balance by SMS");
                Assert.True(SpinWait.SpinUntil(() => running.Modem.State.SentMessages.Count(m => m.Phone == "+4410200") > sent, ProgramDomain.Wait));
                Assert.Equal("BALANCE", running.Modem.State.SentMessages.Last(m => m.Phone == "+4410200").Content);
                Assert.Contains("Start options", program.OpenOptions());
            }
            finally
            {
                program.ShowStandardWindow();
            }
        }
    }
}
