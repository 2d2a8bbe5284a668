using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Galrotro.View.Shared;
using QUALALIA.InstanceProvider.Impl;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The advanced window's ribbon (the Infragistics stand-in as 125's Toolbar and the views' groups fill it): the
    /// tools of its groups.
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
    }
}
