using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.View.Shared;
using QUALALIA.InstanceProvider.Impl;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The connection commands (048's SwitchConnectionListCommand, AddConnectionSettingsCommand, DeleteProfileCommand and
    /// ManageConnectionCommand), which the objects configuration maps to the priorities dialog's Home, Abroad, Add and
    /// Delete and to the Status tab's connection-type tools, on their presenter, 015's OpenPrioritiesFormCommand: the
    /// connections model's work, and the work on the selection of the dialog that is open.
    /// </summary>
    public partial class MainProgramDomain
    {
        /// <summary>The Status tab's Mobile tool clicked twice: after each click, whether the connections model manages
        /// the mobile module, and whether the tool shows it checked.</summary>
        public bool[][] ClickMobileToolTwice()
        {
            ShowAdvancedPage("StatusRibbonTab", "StatusPresenter");
            var tool = (StateTool)ObjectFactory.GetObject<Toolbar>("Toolbar").Tools["StatusRibbonTab.ConnectionTypes.Wwan"];
            var model = ObjectFactory.GetObject<IConnectionsModel>("ConnectionsModel");
            return new[] { 1, 2 }.Select(click => OnGui(() =>
            {
                // A click on the ribbon's state tool, as in ClickAbcTool.
                tool.GetType().GetMethod("PerformClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tool, null);
                return new[] { model.CurrentStateRankModules.Single(module => module.ModuleType == RankModuleType.WWAN).Enabled, tool.Checked };
            })).ToArray();
        }

        /// <summary>The priorities dialog's Abroad, Home, Add (with the mobile row selected; the profile dialog it opens
        /// confirmed by its OK, which must lie inside it) and Delete clicked in turn: the dialog's heading after Abroad
        /// and after Home, and the mobile row's texts before Add, after it and after Delete.</summary>
        public string[][] UsePrioritiesButtons()
        {
            ClickTool("Application.Priorities");
            Form dialog = WaitForForm("PrioritiesForm");
            Func<string, Action> click = text => () => ControlsOf(dialog).OfType<Button>().Single(button => button.Text == text).PerformClick();
            Func<string[]> heading = () => OnGui(() => Texts(dialog).Where(text => text.StartsWith("Connections ")).ToArray());
            Func<ListItem<IL0RankModule>> mobileRow = () => ControlsOf(dialog).OfType<ListGroupContainer<IL0RankModule>>().Single()
                .ItemControls.Single(row => row.Item.ModuleType == RankModuleType.WWAN);
            Func<string[]> mobileTexts = () => OnGui(() => mobileRow().Controls.Cast<Control>().Select(control => control.Text).ToArray());
            try
            {
                var shown = new List<string[]>();
                OnGui(() => { click("Abroad")(); return 0; });
                shown.Add(heading());
                OnGui(() => { click("Home")(); return 0; });
                shown.Add(heading());
                shown.Add(mobileTexts());
                OnGui(() => { Click(mobileRow()); return 0; });
                // The profile dialog is modal: Add goes on while it is confirmed from here.
                IAsyncResult added = mainForm.BeginInvoke(click("Add"));
                Form profileDialog = WaitForForm("MobileConnectionProfileView");
                bool okInside = OnGui(() => profileDialog.ClientRectangle.Contains(((Button)Field(profileDialog, "btnOK")).Bounds));
                OnGui(() => { ((Button)Field(profileDialog, "btnOK")).PerformClick(); return 0; });
                if (!SpinWait.SpinUntil(() => added.IsCompleted, Wait))
                {
                    throw new TimeoutException("the mobile profile dialog stayed open");
                }

                Check(okInside, "a user's reach of the mobile profile dialog's OK");
                shown.Add(mobileTexts());
                // The saved profile is the selected one.
                OnGui(() => { click("Delete")(); return 0; });
                shown.Add(mobileTexts());
                return shown.ToArray();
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
        public void TheStatusTabsToolsSwitchTheManagementOfATypeAndThePrioritiesDialogsButtonsItsListAndProfiles()
        {
            MainProgramDomain program = running.Program;
            try
            {
                bool[][] managed = program.ClickMobileToolTwice();
                Assert.Equal(new[] { false, false }, managed[0]);
                Assert.Equal(new[] { true, true }, managed[1]);
            }
            finally
            {
                program.ShowStandardWindow();
            }

            string[][] shown = program.UsePrioritiesButtons();
            Assert.Equal(new[] { "Connections abroad" }, shown[0]);
            Assert.Equal(new[] { "Connections at home" }, shown[1]);
            // The new profile is listed with the others, and Delete removes it.
            Assert.Single(shown[3].Except(shown[2]));
            Assert.Equal(shown[2].Length + 1, shown[3].Length);
            Assert.Equal(shown[2], shown[4]);
        }
    }
}
