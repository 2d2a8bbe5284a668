using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Resources;
using Galrotro.View.Shared;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The searches for available networks: the Status page's link of the WLAN row (095's StatusPresenter, 101's
    /// connections model) opens the available-WLAN window; the priorities dialog's Mobile button (094's
    /// ShowAvailableNetworksCommand) runs the core's manual search, whose result reaches the GUI as the core's event.
    /// </summary>
    public partial class MainProgramDomain
    {
        /// <summary>The Status page's WLAN row's link clicked (its element's click, as a left click on its text raises
        /// it) once the row shows it: the available-WLAN window opens and is cancelled.</summary>
        public void OpenAvailableWlansFromStatusPage()
        {
            Control page = ShowAdvancedPage("StatusRibbonTab", "StatusPresenter");
            UIElement link = null;
            Check(SpinWait.SpinUntil(() => OnGui(() => (link = Controls(page).OfType<ListItem<IMainConnection>>().Where(row => row.Item?.ServiceMode == ServiceType.WLAN)
                .Select(row => (UIElement)Field(Field(row, "connectionOverview"), "linkSpecialState")).FirstOrDefault(element => element.Visible)) != null), Wait), "the WLAN row's link");
            mainForm.BeginInvoke((Action)(() => typeof(UIElement).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(link, new object[] { EventArgs.Empty })));
            PressWlanButton(WaitForForm("ViewAvailableWlans"), "btnCancel");
        }

        /// <summary>The priorities dialog's Mobile button clicked: the texts of the message that ends the search (null
        /// if none shows); the dialog is then closed.</summary>
        public string[] SearchMobileNetworksFromPriorities()
        {
            ClickTool("Application.Priorities");
            Form dialog = WaitForForm("PrioritiesForm");
            mainForm.BeginInvoke((Action)((Button)Field(dialog, "buttonSelectalvoZo")).PerformClick);
            string[] message = CloseMessageBox(Wait);
            OnGui(() => { dialog.Close(); return 0; });
            return message;
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void TheMobileSearchEndsWithItsMessageAndTheStatusPagesWiFiLinkOpensTheAvailableWlans()
        {
            MainProgramDomain program = running.Program;
            Assert.True(program.NetworkIsReady(running.Modem.State.Imsi));
            // The Quick Start SDK answers the network query as not supported by the device: no networks.
            Assert.Contains(Strings.ViewAvailableNoNetworks, program.SearchMobileNetworksFromPriorities() ?? new string[0]);
            Assert.True(program.PlugInWlanAdapter(true));
            try
            {
                program.OpenAvailableWlansFromStatusPage();
            }
            finally
            {
                program.ShowStandardWindow();
                Assert.True(program.PlugInWlanAdapter(false));
            }
        }
    }
}
