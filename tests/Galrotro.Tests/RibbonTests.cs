using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;
using QUALALIA.InstanceProvider.Impl;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The advanced window's ribbon (the Infragistics stand-in as 125's Toolbar and the views' groups fill it): the
    /// tools of its groups, and its application menu.
    /// </summary>
    public partial class MainProgramDomain
    {
        /// <summary>The captions of the ribbon's shown items on the Status tab, selected from another tab, marked where a
        /// click on the middle of the item reaches another one.</summary>
        public string[] StatusTabToolsAtTheirPlaces()
        {
            ShowAdvancedPage("DevicesRibbonTab", "DevicePresenter");
            ShowAdvancedPage("StatusRibbonTab", "StatusPresenter");
            Control window = ObjectFactory.GetObject<Toolbar>("Toolbar").DockWithinContainer;
            Func<ToolStripItem, Point> middle = item => new Point(item.Bounds.X + item.Bounds.Width / 2, item.Bounds.Y + item.Bounds.Height / 2);
            return OnGui(() => Controls(window).OfType<ToolStrip>().SelectMany(strip => strip.Items.Cast<ToolStripItem>()
                .Where(item => item.Available)
                .Select(item => (strip.ClientRectangle.Contains(middle(item)) && strip.GetItemAt(middle(item)) == item ? "" : "not reached: ") + item.Text)).ToArray());
        }

        /// <summary>The application menu opened from its button, another tab selected while it is open (the ribbon is
        /// laid out anew), then the menu's Options tool clicked: whether the Options dialog opened and the menu closed;
        /// the dialog is then cancelled.</summary>
        public bool UseOptionsFromTheApplicationMenu()
        {
            ShowAdvancedPage("StatusRibbonTab", "StatusPresenter");
            Control window = ObjectFactory.GetObject<Toolbar>("Toolbar").DockWithinContainer;
            ToolStripDropDownButton menu = null;
            ToolStripItem options = OnGui(() =>
            {
                menu = Controls(window).OfType<ToolStrip>().SelectMany(strip => strip.Items.OfType<ToolStripDropDownButton>()).Single();
                menu.ShowDropDown();
                ObjectFactory.GetObject<IFunctionSelector>("AdvancedView").SetSelectedFunction("DevicesRibbonTab");
                return menu.DropDownItems.Cast<ToolStripItem>().Single(item => item.Text == "Options");
            });
            // Posted after the ribbon's new layout, which the tab's selection posted.
            mainForm.BeginInvoke((Action)options.PerformClick);
            Form dialog = null;
            bool opened = SpinWait.SpinUntil(() => (dialog = OpenForms().FirstOrDefault(f => f.GetType().Name == "OptionView" && f.Visible)) != null, Wait);
            bool menuClosed = OnGui(() => !menu.DropDown.Visible);
            if (opened)
            {
                dialog.Invoke((Action)((Button)dialog.Controls.Find("btnCancel", true).Single()).PerformClick);
                Assert.True(SpinWait.SpinUntil(() => !OnGui(() => dialog.Visible), Wait));
            }

            return opened && menuClosed;
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void EachToolOfTheStatusTabsGroupsHasAPlaceOfItsOwn()
        {
            try
            {
                string[] tools = null;
                Assert.True(SpinWait.SpinUntil(() => new[] { "Off", "Automatic", "Assistant" }.All((tools = running.Program.StatusTabToolsAtTheirPlaces()).Contains)
                    && !tools.Any(tool => tool.StartsWith("not reached")), ProgramDomain.Wait), string.Join(" | ", tools));
            }
            finally
            {
                running.Program.ShowStandardWindow();
            }
        }

        [Fact]
        public void TheApplicationMenusOptionsToolCanBeUsedAgainAndAgainWhileTheRibbonChanges()
        {
            try
            {
                for (int use = 0; use < 3; use++)
                {
                    Assert.True(running.Program.UseOptionsFromTheApplicationMenu(), "use " + use);
                }
            }
            finally
            {
                running.Program.ShowStandardWindow();
            }
        }
    }
}
