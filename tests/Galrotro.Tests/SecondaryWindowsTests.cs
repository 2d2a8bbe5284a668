/*
 * Opens the PIN dialog and the available-networks dialog through SecondaryWindowsView and drives
 * them from WinForms timers. Each Display call returns only after its dialog closes, so the test
 * asserts afterwards. A timer ticking on the dialog's message loop finds the open form, then fills
 * it in or aborts it. The arguments object carries the answer back to the test.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Galrotro.BusinessLogic;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.View.SecondaryWindows;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The secondary windows as the GUI opens them through SecondaryWindowsView, with the core's own PIN arguments.
    /// </summary>
    [Collection("InstalledEnvironment")]
    public class SecondaryWindowsTests
    {
        /// <summary>Runs <paramref name="drive"/> on the enter-PIN dialog once it is shown.</summary>
        private static Timer OnPinDialog(System.Action<Form> drive)
        {
            // Polling every 200 ms finds the dialog once the Display call has shown it; the
            // running timer is returned so the caller disposes it with using.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is EnterOrTogglePin && f.Visible);
                if (dialog != null)
                {
                    // Stopping before drive makes the callback run once, even if the dialog is
                    // still open at the next tick.
                    timer.Stop();
                    drive(dialog);
                }
            };
            timer.Start();
            return timer;
        }

        [Fact]
        public void EnterPinDialogWarnsOfRemainingAttemptsAndReturnsTheEnteredPin()
        {
            var view = new SecondaryWindowsView(null);
            var arguments = new EnterOrTogglePinArguments { SavingPinIsAllowed = true, RemainingPinAttempts = 2 };
            string attempts = null;
            using (OnPinDialog(dialog =>
            {
                Control label = dialog.Controls.Find("labelAttempts", true).Single();
                // The warning shows through the label's parent, so a hidden warning leaves null
                // here, and the Contains check below then fails.
                attempts = label.Parent.Visible ? label.Text : null;
                dialog.Controls.Find("txtPIN", true).Single().Text = "1234";
                ((Button)dialog.Controls.Find("btnOK", true).Single()).PerformClick();
            }))
            {
                view.DisplayEnterOrTogglePin(null, arguments);
            }
            // Only the count of 2 is looked for in the text, not the full wording.
            Assert.Contains("2", attempts);
            Assert.True(arguments.Result.PinWasEntered);
            Assert.Equal("1234", arguments.Result.EnteredPin);

            // A full set of attempts shows no warning; an abort from the core answers "not entered".
            var untouched = new EnterOrTogglePinArguments { RemainingPinAttempts = 3 };
            bool warned = true;
            using (OnPinDialog(dialog =>
            {
                warned = dialog.Controls.Find("labelAttempts", true).Single().Parent.Visible;
                // The abort is called from inside the tick, on the UI thread, while the dialog is
                // still open.
                view.AbortEnterOrTogglePin(false);
            }))
            {
                view.DisplayEnterOrTogglePin(null, untouched);
            }
            Assert.False(warned);
            Assert.False(untouched.Result.PinWasEntered);
        }

        /// <summary>
        /// A stub with no networks and no owner. NetworkWasSelected starts true, so a false at the
        /// end can only come from the view setting it.
        /// </summary>
        private class AvailableNetworksArguments : IViewAvailableNetworksArguments
        {
            public IEnumerable<IGuiMobileNetwork> MobileNetworks { get; } = new IGuiMobileNetwork[0];
            public Form Owner => null;
            public bool NetworkWasSelected { get; set; } = true;
            public IGuiMobileNetwork SelectedNetwork { get; set; }
            public bool Updated { get; set; }
        }

        [Fact]
        public void AnAbortedAvailableNetworksDialogAnswersNoNetworkSelected()
        {
            var view = new SecondaryWindowsView(null);
            var arguments = new AvailableNetworksArguments();
            var timer = new Timer { Interval = 200 };
            bool aborted = false;
            timer.Tick += (sender, e) =>
            {
                // The core's abort while the dialog is open; a message shown after it is closed.
                if (Application.OpenForms.Cast<Form>().Any(f => f is ViewAvailableNetworks && f.Visible))
                {
                    aborted = true;
                    view.AbortViewAvailableNetworks();
                }
                else if (aborted)
                {
                    // The aborted flag keeps this branch from closing any form before the dialog
                    // has appeared and been aborted; closing the message lets the Display call
                    // return.
                    Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible)?.Close();
                }
            };
            // The timer is disposed only after DisplayViewAvailableNetworks has returned.
            using (timer)
            {
                timer.Start();
                view.DisplayViewAvailableNetworks(arguments);
            }

            Assert.False(arguments.NetworkWasSelected);
        }
    }
}
