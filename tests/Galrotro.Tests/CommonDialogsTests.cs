/*
 * Shows the product's message boxes on a real Windows Forms message loop and answers them from the
 * same thread. Before each call that shows a box, Answer starts a timer that looks for the open
 * box by its form name, hands it to a reader delegate, and then clicks the named button or closes
 * the box. The constructor installs, loads the base profiles and sets the caller data, so each box
 * carries the test caption and takes its strings from the product resources.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.DataAccessor;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The product's message boxes, opened under Xvfb as the program opens them, read back and answered
    /// through their buttons.
    /// </summary>
    [Collection("InstalledEnvironment")]
    public class CommonDialogsTests
    {
        public CommonDialogsTests()
        {
            Galrotro.Setup.Program.Install(AppDomain.CurrentDomain.BaseDirectory, null);
            ProfilesData.LoadBaseProfiles();
            DisplayMessages.SetCallerData("Galrotro Test", DisplayMessages.Caller.QUALALIA, Galrotro.Resources.Strings.ResourceManager);
        }

        /// <summary>Answers the next open box with the button labelled <paramref name="label"/>, or closes it.</summary>
        private static Timer Answer(string label, Action<Form> read)
        {
            // A Windows Forms timer raises Tick through the message loop of the thread that
            // created it, so it fires while the modal box pumps messages and may touch the box's
            // controls.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == "MessageBoxExForm");
                if (box == null)
                {
                    // No box is open yet, so the timer waits for its next tick.
                    return;
                }
                // The timer stops before it answers, so each timer answers exactly one box.
                timer.Stop();
                read(box);
                if (label == null)
                {
                    // A null label closes the box the way the title-bar close button would,
                    // without pressing any button.
                    box.Close();
                }
                else
                {
                    // Buttons are found by their visible text; First throws if no button carries
                    // that label.
                    box.Controls.OfType<Button>().First(b => b.Text == label).PerformClick();
                }
            };
            timer.Start();
            return timer;
        }

        [Fact]
        public void QuestionBoxShowsCaptionAndTextAndAnswersWithThePressedButton()
        {
            string caption = null, text = null;
            string[] buttons = null;
            // The reader runs before the click, so the captured values are set by the time
            // DisplayQuestion returns; disposing the timer ends it.
            using (Answer("Yes", box =>
            {
                caption = box.Text;
                text = box.Controls.OfType<LinkLabel>().Single().Text;
                buttons = box.Controls.OfType<Button>().Select(b => b.Text).ToArray();
            }))
            {
                Assert.True(DisplayMessages.DisplayQuestion("Connect to the mobile network now?"));
            }
            Assert.Equal("Galrotro Test", caption);
            Assert.Equal("Connect to the mobile network now?", text);
            // Sorting descending makes the check independent of control order: "Yes" sorts before
            // "No".
            Assert.Equal(new[] { "Yes", "No" }, buttons.OrderByDescending(b => b).ToArray());

            using (Answer("No", box => { }))
            {
                Assert.False(DisplayMessages.DisplayQuestion("Disconnect?"));
            }
        }

        [Fact]
        public void ClosingAThreeButtonBoxAnswersCancelAndTheSaveResponseBoxIsReported()
        {
            using (Answer(null, box => { }))
            {
                // The three-button overload reports a box closed without a button as Cancel.
                Assert.Equal(DisplayMessages.YesNoCancel.Cancel, DisplayMessages.DisplayQuestion("Save the profile?", "Save", "Discard", null));
            }

            bool doNotShowMe;
            // The reader ticks the box's only check box before OK is clicked, and the out value
            // must report it.
            using (Answer("OK", box => box.Controls.OfType<CheckBox>().Single().Checked = true))
            {
                Assert.True(DisplayMessages.ShowInformationMessageOkBtn("The SIM is ready.", out doNotShowMe));
            }
            Assert.True(doNotShowMe);
        }
    }
}
