using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.View.Shared;
using QUALALIA.InstanceProvider.Impl;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The main program's priorities dialog: the application menu's priorities tool runs, through the objects
    /// configuration's CommandFactory entry, 015's OpenPrioritiesFormCommand, which opens PrioritiesForm with its
    /// PrioritiesViewPresenter on 101's connections model and rank-module mover; the order the dialog's arrows give
    /// becomes the order of the user profile's service modules, which the core hands out.
    /// The main program's dial-up profile dialog and dial-up connection: 015's DialUpPresenter (the objects
    /// configuration's) opens its profile dialog, whose OK creates the phonebook entry through 094's DialUpModel and the
    /// core's RAS access (009's Rasapi on the rasapi32 stand-in); its selection dialog's Connect dials the entry through
    /// the core (082's DialUpUi, 067's DialUpService) and hangs it up through 009's dial-up handler.
    /// </summary>
    public partial class MainProgramDomain
    {
        /// <summary>The dial-up profile dialog as DisplayAddDialog shows it, filled with the name, prefix, number and saved
        /// credentials and confirmed; returns the prefix the model then reads back from the phonebook for the entry.</summary>
        public string CreateDialUpProfile(string name, string prefix, string number)
        {
            var presenter = ObjectFactory.GetObject<IDialUpPresenter>("DialUpPresenter");
            IAsyncResult shown = mainForm.BeginInvoke((Action)(() => presenter.DisplayAddDialog(mainForm)));
            Form dialog = null;
            if (!SpinWait.SpinUntil(() => (dialog = OpenForms().FirstOrDefault(f => f.GetType().Name == "DialUpView" && f.Visible)) != null, Wait))
            {
                throw new TimeoutException("the dial-up profile dialog did not open");
            }

            mainForm.Invoke((Action)(() =>
            {
                SetText(dialog, "textName", name);
                SetText(dialog, "textPrefix", prefix);
                SetText(dialog, "textPhone", number);
                // Saved credentials: the entry is dialled with them (without, RAS's own dial dialog would ask).
                ((CheckBox)Field(dialog, "checkSaveCredentials")).Checked = true;
                SetText(dialog, "textUser", "dialup");
                SetText(dialog, "textPassword", "secret");
                ((Button)dialog.AcceptButton).PerformClick();
            }));
            // Until its ShowDialog returns, the hidden dialog is still modal: under Mono its loop ends only at the next window
            // message, and a call invoked before runs inside it, where the next ShowDialog of the same view throws.
            if (!SpinWait.SpinUntil(() => shown.IsCompleted, Wait))
            {
                throw new TimeoutException("the dial-up profile dialog stayed open");
            }

            return DialUpPrefix(name);
        }

        public string DialUpPrefix(string name)
        {
            return ObjectFactory.GetObject<IDialUpModel>("DialUpModel").GetPrefix(name);
        }

        public void DeleteDialUpProfile(string name)
        {
            ObjectFactory.GetObject<IDialUpPresenter>("DialUpPresenter").DeleteProfile(name);
        }

        /// <summary>The selection dialog opened, the entry's row chosen and its Connect (or Disconnect) button clicked; true
        /// when the core's RAS access then reports the entry <paramref name="connected"/>.</summary>
        public bool ClickDialUpConnect(string name, bool connected)
        {
            var presenter = ObjectFactory.GetObject<IDialUpPresenter>("DialUpPresenter");
            IAsyncResult shown = mainForm.BeginInvoke((Action)(() => presenter.ShowDialog(mainForm)));
            Form dialog = null;
            if (!SpinWait.SpinUntil(() => (dialog = OpenForms().FirstOrDefault(f => f.GetType().Name == "DialUpSelectionDialog" && f.Visible)) != null, Wait))
            {
                throw new TimeoutException("the dial-up selection dialog did not open");
            }

            mainForm.Invoke((Action)(() =>
            {
                var grid = (DataGridView)Field(dialog, "dataGridView1");
                grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(row => (string)row.Cells[0].Value == name).Cells[0];
                ((Button)Field(dialog, "btnConnect")).PerformClick();
            }));
            var ras = ObjectFactory.GetObject<ICoreInstanceProvider>("CoreInstanceProvider").GetInstanceOf<IRasAccess>();
            bool reached = SpinWait.SpinUntil(() => ras.IsConnected(name) == connected, Wait);
            // The dialog's buttons come back when its dialling thread ends (a dialled entry also hides the dialog).
            SpinWait.SpinUntil(() => (bool)mainForm.Invoke((Func<bool>)(() => ((Button)Field(dialog, "btnCancel")).Enabled)), Wait);
            mainForm.Invoke((Action)(() => dialog.Hide()));
            if (!SpinWait.SpinUntil(() => shown.IsCompleted, Wait))
            {
                throw new TimeoutException("the dial-up selection dialog stayed open");
            }

            return reached;
        }

        /// <summary>The module's row of the priorities dialog clicked and moved one place by the dialog's arrow; returns
        /// the modules in the dialog's order before and after the move, and in the core's order once the dialog has
        /// been opened again (the connections model then sorts the profile's modules anew).</summary>
        public int[][] MovePriority(RankModuleType module, bool down)
        {
            int[] before = null, after = null;
            WithPrioritiesDialog(form =>
            {
                var list = ControlsOf(form).OfType<ListGroupContainer<IL0RankModule>>().Single();
                before = list.Items.Select(m => (int)m.ModuleType).ToArray();
                if (!before.Contains((int)module))
                {
                    throw new InvalidOperationException("no row for " + (int)module + ": " + string.Join(",", before));
                }

                Click(list.ItemControls.First(row => row.Item.ModuleType == module));
                var arrows = ControlsOf(form).OfType<UpDownPanel>().Single();
                if (!(down ? arrows.DownEnabled : arrows.UpEnabled))
                {
                    throw new InvalidOperationException("the arrow is off for " + module);
                }

                Click((Control)typeof(UpDownPanel).GetField(down ? "downButton" : "upButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(arrows));
                after = ControlsOf(form).OfType<ListGroupContainer<IL0RankModule>>().Single().Items.Select(m => (int)m.ModuleType).ToArray();
            });
            WithPrioritiesDialog(form => { });
            var core = new List<IL0RankModule>();
            ObjectFactory.GetObject<ICoreInstanceProvider>("CoreInstanceProvider").GetInstanceOf<IL2CoreGuiSeparation>().GetRankModules(false, core);
            return new[] { before, after, core.Select(m => (int)m.ModuleType).ToArray() };
        }

        private void WithPrioritiesDialog(Action<Form> action)
        {
            var tool = (ToolbarButton)ObjectFactory.GetObject<Toolbar>("Toolbar").Tools["Application.Priorities"];
            mainForm.BeginInvoke((Action)tool.InvokeToolClick);
            Form dialog = null;
            if (!SpinWait.SpinUntil(() => (dialog = OpenForms().FirstOrDefault(f => f.GetType().Name == "PrioritiesForm" && f.Visible)) != null, Wait))
            {
                throw new TimeoutException("the priorities dialog did not open");
            }

            mainForm.Invoke((Action)(() =>
            {
                // The dialog the click opened last.
                dialog = OpenForms().Last(f => f.GetType().Name == "PrioritiesForm" && f.Visible);
                try
                {
                    action(dialog);
                }
                finally
                {
                    foreach (Form form in OpenForms().Where(f => f.GetType().Name == "PrioritiesForm").ToArray())
                    {
                        form.Close();
                    }
                }
            }));
        }

        private static void Click(Control control)
        {
            try
            {
                typeof(OptimizedUserControl).GetMethod("InvokeLeftMouseButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
            }
            catch (TargetInvocationException e)
            {
                throw new InvalidOperationException(e.InnerException.ToString());
            }
        }

        private static IEnumerable<Control> ControlsOf(Control control)
        {
            return new[] { control }.Concat(control.Controls.Cast<Control>().SelectMany(ControlsOf));
        }

        private static void SetText(Form dialog, string field, string text)
        {
            ((TextBox)Field(dialog, field)).Text = text;
        }

        private static object Field(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                {
                    return field.GetValue(owner);
                }
            }

            throw new MissingFieldException(owner.GetType().Name, name);
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void ThePrioritiesDialogMovesTheOtherWiFiNetworksUpAndTheCoreKeepsTheOrder()
        {
            MainProgramDomain program = running.Program;
            int[][] moved = program.MovePriority(RankModuleType.OtherWLAN, false);
            try
            {
                int place = Array.IndexOf(moved[0], (int)RankModuleType.OtherWLAN);
                Assert.True(place > 0, string.Join(",", moved[0]));
                int[] expected = (int[])moved[0].Clone();
                expected[place] = moved[0][place - 1];
                expected[place - 1] = (int)RankModuleType.OtherWLAN;
                Assert.Equal(expected, moved[1]);
                // The core holds also the modules that have no service here, which the dialog leaves out.
                Assert.Equal(expected, moved[2].Where(expected.Contains).ToArray());
            }
            finally
            {
                program.MovePriority(RankModuleType.OtherWLAN, true);
            }
        }

        [Fact]
        public void ThePrefixOfAPhonebookEntryBetweenTwoOthersIsReadBack()
        {
            MainProgramDomain program = running.Program;
            string[] names = { "Dial-up first", "Dial-up middle", "Dial-up last" };
            try
            {
                for (int i = 0; i < names.Length; i++)
                {
                    program.CreateDialUpProfile(names[i], (i + 1).ToString(), "01012" + i);
                }

                Assert.Equal("2", program.DialUpPrefix("Dial-up middle"));
            }
            finally
            {
                foreach (string name in names)
                {
                    program.DeleteDialUpProfile(name);
                }
            }
        }

        [Fact]
        public void ADialUpEntryCreatedInItsDialogIsDialledAndHungUpFromTheSelectionDialog()
        {
            MainProgramDomain program = running.Program;
            const string name = "Dial-up dialled";
            program.CreateDialUpProfile(name, string.Empty, "0101234");
            try
            {
                Assert.True(program.ClickDialUpConnect(name, true));
                Assert.True(program.ClickDialUpConnect(name, false));
            }
            finally
            {
                program.DeleteDialUpProfile(name);
            }
        }
    }
}
