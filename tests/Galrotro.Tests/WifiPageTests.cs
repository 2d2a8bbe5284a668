using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Base.Internals.CurrentDeviceInformation;
using Galrotro.Core.Contracts;
using Galrotro.Core.CoreInstanceProvider;
using Galrotro.Data;
using Galrotro.Gui.Factory;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Resources;
using Galrotro.Win32StandIn;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The stand-in wireless adapter (stubs/win32's WlanAdapter and wlanapi.c) plugged in beside the modem, and the
    /// available-WLAN window (124's ViewAvailableWlans, shown by 094's WlanLogicModel) connecting to networks of the
    /// stand-in's Wlansvc/Networks.txt through the core (082's WlanManager, 068's WlanapiDll) and 067's WlanService.
    /// </summary>
    public partial class MainProgramDomain
    {
        private static IL2WlanManager WlanManager
        {
            get { return CoreInstanceProvider.Instance.GetInstanceOf<IL2WlanManager>(); }
        }

        /// <summary>
        /// The stand-in wireless adapter plugged in or out, and what the service's device manager (024's
        /// ExamineNewNetworkAdapters, played here as the fixture plays it for the modem) then saves and notifies:
        /// the adapter by its connection's PnP instance ID and its IP interface's index, of a type its lookup table
        /// does not know. Gives whether the core then has a WLAN interface.
        /// </summary>
        public bool PlugInWlanAdapter(bool plugIn)
        {
            var guid = new Guid(WlanAdapter.AdapterGuid);
            IL0CurrentDeviceInformation saved;
            Check(BaseFactory.GetInstanceOf<IL0ProcessToServiceCommunicator>().LoadCurrentDeviceInformation(out saved), "loading the device information");
            var found = new CurrentDeviceInformation(saved) { Timestamp = DateTime.UtcNow };
            found.NetworkAdapters.RemoveAll(adapter => adapter.UniqueId == guid);
            WlanAdapter.Unplug();
            if (plugIn)
            {
                WlanAdapter.PlugIn();
                long index;
                Check(BaseFactory.GetInstanceOf<IWin32IphlpapiDll>().CliGetAdapterIndex(@"\device\tcpip_" + guid.ToString("B"), out index), "the adapter's index");
                found.NetworkAdapters.Add(new NetworkAdapter { InstanceId = WlanAdapter.PnpInstanceId, Index = index, UniqueId = guid, Type = L0NetworkAdapterType.Unknown });
            }

            Check(BaseFactory.GetInstanceOf<IL0ServiceToProcessMainCommunicator>().SaveCurrentDeviceInformation(found), "saving the device information");
            // The service's end gets its communicator for the program when it takes the program's Started message, on a
            // thread of its own: at times only after the calls above (a test then failed on a null communicator).
            FieldInfo serviceEnd = typeof(ProgramDomain).GetField("serviceEnd", BindingFlags.NonPublic | BindingFlags.Instance);
            Check(SpinWait.SpinUntil(() => serviceEnd.GetValue(this) != null, Wait), "the service's communicator for the program");
            ((IL0ServiceToProcessCommunicator)serviceEnd.GetValue(this)).NotifyAboutDeviceInformationChanged();
            return SpinWait.SpinUntil(() => WlanManager.GetCurrentInfoForUpdateService().NoInterface != plugIn, Wait);
        }

        /// <summary>
        /// The network <paramref name="ssid"/>, which has no profile yet, chosen in the available-WLAN window as the
        /// status page's link opens it (WlanLogicModel.ViewAvailableNetworks): the profile editor it opens (124's
        /// CreateOrEditWlanProfile) gets <paramref name="key"/> and is saved, and the network, once the window lists it
        /// with its profile's mode, is chosen again.
        /// </summary>
        public void ConnectFromAvailableWlans(string ssid, string key)
        {
            SaveWlanProfile(ssid, key);
            ChooseWlanNetwork(ssid, true);
        }

        /// <summary>The network <paramref name="ssid"/>, which has no profile yet, chosen in the available-WLAN window:
        /// the profile editor it opens gets <paramref name="key"/> (and the preferred or the other networks' group) and is
        /// saved (the window shown again over it closed first).</summary>
        public void SaveWlanProfile(string ssid, string key, bool preferred = true)
        {
            ChooseWlanNetwork(ssid, false);
            Form editor = WaitForForm("CreateOrEditWlanProfile");
            PressWlanButton(WaitForForm("ViewAvailableWlans"), "btnCancel");
            OnGui(() =>
            {
                ((ComboBox)Field(editor, "comboBoxPasswordType")).SelectedItem = Strings.WLanKeyTypeAscii;
                ((RadioButton)Field(editor, preferred ? "radioButtonPreferredWlan" : "radioButtonOtherWlan")).Checked = true;
                return ((TextBox)Field(editor, "textBoxNetworkKey")).Text = key;
            });
            PressWlanButton(editor, "btnOK");
        }

        /// <summary>The message the program shows when connecting to a network failed (094's ConnectingTimeoutReached).</summary>
        public string WlanConnectingFailedMessage()
        {
            return StringsResolverProxy.GetString(Strings.WiFiConnectionTimeoutError);
        }

        /// <summary>The profile editor that the failure message's Check settings opened, cancelled.</summary>
        public void CancelWlanProfileEditor()
        {
            PressWlanButton(WaitForForm("CreateOrEditWlanProfile"), "btnCancel");
        }

        /// <summary>The connected network disconnected with the window's button for it (once the program shows it
        /// connected), and the networks' profiles deleted as the Wi-Fi profile list deletes them.</summary>
        public void ForgetWlanNetworks(params string[] ssids)
        {
            IL2WlanConnection connection = WlanManager.CurrentConnection;
            if (connection != null && connection.ConnectionIsEstablished)
            {
                ChooseWlanNetwork(connection.Name, true);
                Check(SpinWait.SpinUntil(() => WlanManager.CurrentConnection == null || !WlanManager.CurrentConnection.ConnectionIsEstablished, Wait), "disconnecting");
            }

            foreach (string ssid in ssids)
            {
                GuiFactory.WlanLogic.DeleteProfile(ssid);
            }
        }

        /// <summary>The available-WLAN window opened, the network's row (with a profile's mode, or any) selected once
        /// the window lists it, and its button pressed.</summary>
        private void ChooseWlanNetwork(string ssid, bool withProfile)
        {
            Check(SpinWait.SpinUntil(() => OnGui(() => closedWlanWindows.All(f => f.IsDisposed)), Wait), "the closed available-WLAN windows");
            new Thread(GuiFactory.WlanLogic.ViewAvailableNetworks) { IsBackground = true }.Start();
            Form window = WaitForForm("ViewAvailableWlans");
            Check(SpinWait.SpinUntil(() => OnGui(() =>
            {
                var grid = (DataGridView)Field(window, "dataGridViewConnections");
                DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => (r.Tag as IGuiWlanNetwork)?.Name == ssid && (!withProfile || ((IGuiWlanNetwork)r.Tag).Mode != string.Empty));
                grid.ClearSelection();
                return row != null && (row.Selected = true);
            }), Wait), ssid + "'s row");
            PressWlanButton(window, "btnOK");
        }

        /// <summary>The available-WLAN windows closed by a button. Under Mono a closed window's ShowDialog returns only at
        /// the GUI thread's next message, and a window opened before that shows inside it: the view's one field for the
        /// window then fails the outer call. The next window is opened once each of these is disposed.</summary>
        private readonly List<Form> closedWlanWindows = new List<Form>();

        /// <summary>A click on the form's button; the form then closes.</summary>
        private void PressWlanButton(Form form, string button)
        {
            if (form.GetType().Name == "ViewAvailableWlans")
            {
                closedWlanWindows.Add(form);
            }

            mainForm.BeginInvoke((Action)((Button)Field(form, button)).PerformClick);
            Check(SpinWait.SpinUntil(() => !OnGui(() => form.Visible), Wait), form.GetType().Name + "'s " + button);
        }

        private Form WaitForForm(string typeName)
        {
            Form form = null;
            Check(SpinWait.SpinUntil(() => (form = OnGui(() => OpenForms().FirstOrDefault(f => f.GetType().Name == typeName && f.Visible))) != null, Wait), typeName);
            return form;
        }

        /// <summary>Plain exceptions cross back to the test's domain (xunit's do not).</summary>
        private static void Check(bool condition, string what)
        {
            if (!condition)
            {
                throw new InvalidOperationException(what + " failed");
            }
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void AWiFiNetworkOfTheStandInsFileConnectsWithItsPasswordAndAWrongPasswordIsRefused()
        {
            MainProgramDomain program = running.Program;
            Assert.True(program.PlugInWlanAdapter(true));
            try
            {
                // The network's access point refuses the key: the program says connecting failed.
                program.ConnectFromAvailableWlans("Galrotro Office", "not-the-office-key");
                Assert.Contains(program.WlanConnectingFailedMessage(), program.CloseMessageBox(ProgramDomain.Wait) ?? new string[0]);
                program.CancelWlanProfileEditor();
                // With its key the network connects, and the Status page shows it.
                program.ConnectFromAvailableWlans("Corner Cafe", "espresso-please");
                Assert.True(SpinWait.SpinUntil(() => program.StatusPageRows().Any(row => row.Contains("|Corner Cafe|" + State.Connected + "|")), ProgramDomain.Wait),
                    string.Join(" / ", program.StatusPageRows()));
            }
            finally
            {
                program.ForgetWlanNetworks("Galrotro Office", "Corner Cafe");
                program.ShowStandardWindow();
                Assert.True(program.PlugInWlanAdapter(false));
            }
        }
    }
}
