using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.DataAccessor;
using Galrotro.Gui.Factory;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Platform;
using Galrotro.View.Shared;
using QUALALIA.InstanceProvider.Impl;
using Xunit;
using MobileConnectProfile = Galrotro.Platform.MobileConnectProfile;
using MobileConnectProfileSerializer = Galrotro.Serializer.MobileConnectProfile.MobileConnectProfileSerializer;

namespace Galrotro.Tests
{
    /// <summary>
    /// The Options dialog's OK in the running program (opened from the application menu as in OptionsTests): what its
    /// pages write (the user profile, the user's registry values) and what the program does with it (the locking code
    /// asked, the tooltips switched).
    /// </summary>
    public partial class MainProgramDomain
    {
        /// <summary>The start-and-exit page set to another start option and OK: the option before, the chosen one,
        /// the one the core's profile then holds and the one the next start reads from the user profile file (its
        /// serializer, as MisaliaSettings reads it); the option is set back the same way.</summary>
        public string[] ChangeStartOption()
        {
            var profile = ObjectFactory.GetObject<ICoreInstanceProvider>("CoreInstanceProvider").GetInstanceOf<IStartAndExitModel>();
            L0QualaliaStartMode before = profile.StartMode;
            L0QualaliaStartMode chosen = before == L0QualaliaStartMode.Normal ? L0QualaliaStartMode.Background : L0QualaliaStartMode.Normal;
            OptionsSet<IStartAndExitView>(page => page.StartOptions = chosen);
            string inProfile = profile.StartMode.ToString();
            // The program saves the user profile when it ends (067's UserInterface, on the main window's closing).
            MisaliaSettings.Save();
            string[] texts = { before.ToString(), chosen.ToString(), inProfile, OptionsReadSavedProfile().Gui.Start.ToString() };
            OptionsSet<IStartAndExitView>(page => page.StartOptions = before);
            MisaliaSettings.Save();
            return texts;
        }

        /// <summary>The locking page's lock of the start options checked: the locking page asks for a new locking code
        /// (SetLockingCode), OK; then the Options dialog again: the start page is locked, and unchecking the lock asks for
        /// the code (EnterLockingCode). Returns the code the user's settings hold after the first OK, whether the start
        /// options were locked then, whether the start page showed enabled when the dialog opened again, whether the code
        /// was asked, and whether they were locked after the second OK. The former code is set back.</summary>
        public object[] SetAndAskLockingCode(string code)
        {
            var lockingModel = ObjectFactory.GetObject<ILockingModel>("LockingModel");
            string before = lockingModel.LockingCode;
            Func<bool> startLocked = () => lockingModel.Lockings.Any(l => l.Key == OptionPresenterNames.StartAndExit && l.Value);
            var results = new object[5];
            try
            {
                Form dialog = OptionsShow();
                OptionsToggleStartLock(true);
                OptionsTypeCode("SetLockingCode", code, "txtLockingCode", "txtConfirmCode");
                OptionsClick(dialog, "btnOK");
                OptionsClose(dialog);
                results[0] = lockingModel.LockingCode;
                results[1] = startLocked();

                dialog = OptionsShow();
                results[2] = OptionsInvoke((Func<bool>)(() => ((Control)OptionsPages(dialog).OfType<IStartAndExitView>().Single()).Enabled));
                OptionsToggleStartLock(false);
                results[3] = OptionsTypeCode("EnterLockingCode", code, "txtConfirmCode");
                OptionsClick(dialog, "btnOK");
                OptionsClose(dialog);
                results[4] = startLocked();
            }
            finally
            {
                OptionsCancel("SetLockingCode", "EnterLockingCode", "OptionView");
                lockingModel.LockingCode = before;
            }

            return results;
        }

        /// <summary>The tooltip page's ribbon tooltips switched off and OK: whether the ribbon shows tooltips and
        /// the views' tooltip manager is on, before and after; then both are switched back on.</summary>
        public bool[] SwitchRibbonToolTipsOff()
        {
            var toolbar = ObjectFactory.GetObject<IToolbar>("Toolbar");
            var toolTips = ObjectFactory.GetObject<IManagedToolTipLogicModel>("ManagedToolTipLogicModel");
            L0ToolTipLocation before = toolTips.ToolTipLocation;
            bool[] shown = { toolbar.ShowToolTips, toolTips.ToolTipShouldBeDisplayedOnViews, false, false };
            OptionsSet<IToolTipOptionsView>(page => page.ToolTipLocation = L0ToolTipLocation.Views);
            shown[2] = toolbar.ShowToolTips;
            shown[3] = toolTips.ToolTipShouldBeDisplayedOnViews;
            OptionsSet<IToolTipOptionsView>(page => page.ToolTipLocation = before);
            return shown;
        }

        /// <summary>The user profile as the next start reads it from its file.</summary>
        private static MobileConnectProfile OptionsReadSavedProfile()
        {
            string path = EnvironmentData.GetInstance().FileSystem.MobileConnectProfileFileName;
            return (MobileConnectProfile)Tools.Deserialize(path, new MobileConnectProfileSerializer(), new MobileConnectProfile(), true);
        }

        /// <summary>Opens the Options dialog from the application menu, changes the page of type T and closes with OK.</summary>
        private void OptionsSet<T>(Action<T> change)
        {
            Form dialog = OptionsShow();
            OptionsInvoke((Action)(() => change(OptionsPages(dialog).OfType<T>().Single())));
            OptionsClick(dialog, "btnOK");
            OptionsClose(dialog);
        }

        private Form OptionsShow()
        {
            var tool = (ToolbarButton)ObjectFactory.GetObject<Toolbar>("Toolbar").Tools["Application.Options"];
            OptionsBeginInvoke((Action)tool.InvokeToolClick);
            Form dialog = null;
            if (!SpinWait.SpinUntil(() => (dialog = OptionsOpenForm("OptionView")) != null, Wait))
            {
                throw new TimeoutException("the Options dialog did not open");
            }

            return dialog;
        }

        /// <summary>Waits until the dialog is closed and its OK handled (the GUI thread back in its loop).</summary>
        private void OptionsClose(Form dialog)
        {
            if (!SpinWait.SpinUntil(() => !(bool)OptionsInvoke((Func<bool>)(() => dialog.Visible)), Wait))
            {
                throw new TimeoutException("the Options dialog did not close");
            }

            OptionsInvoke((Action)(() => { }));
        }

        /// <summary>Clicks the dialog's button of that name (or text).</summary>
        private void OptionsClick(Form dialog, string button)
        {
            OptionsInvoke((Action)(() => dialog.Controls.Find(button, true).Concat(dialog.Controls.OfType<Button>().Where(b => b.Text == button)).OfType<Button>().First().PerformClick()));
        }

        /// <summary>Checks or unchecks the start options' lock on the locking page; the page asks for the code.</summary>
        private void OptionsToggleStartLock(bool locked)
        {
            Form dialog = OptionsOpenForm("OptionView");
            OptionsBeginInvoke((Action)(() =>
            {
                CheckedListBox list = (CheckedListBox)dialog.Controls.Find("chkListBoxLocked", true).Single();
                list.SetItemChecked(list.Items.IndexOf(OptionPresenterNames.StartAndExit), locked);
            }));
        }

        /// <summary>Types the code in the locking-code dialog's boxes and clicks its OK; true when the dialog was shown.</summary>
        private bool OptionsTypeCode(string dialogName, string code, params string[] boxes)
        {
            Form codeDialog = null;
            if (!SpinWait.SpinUntil(() => (codeDialog = OptionsOpenForm(dialogName)) != null, Wait))
            {
                return false;
            }

            OptionsInvoke((Action)(() =>
            {
                foreach (string box in boxes)
                {
                    codeDialog.Controls.Find(box, true).Single().Text = code;
                }
            }));
            OptionsClick(codeDialog, "btnOK");
            return SpinWait.SpinUntil(() => OptionsOpenForm(dialogName) == null, Wait);
        }

        /// <summary>Cancels the named dialogs that a failed step left open, the innermost first.</summary>
        private void OptionsCancel(params string[] dialogNames)
        {
            foreach (string name in dialogNames)
            {
                Form dialog = OptionsOpenForm(name);
                if (dialog != null)
                {
                    OptionsInvoke((Action)(() => dialog.Close()));
                    SpinWait.SpinUntil(() => OptionsOpenForm(name) == null, Wait);
                }
            }
        }

        /// <summary>Runs the method on the GUI thread through the main window (whose handle Mono may be recreating).</summary>
        private object OptionsInvoke(Delegate method)
        {
            if (!SpinWait.SpinUntil(() => mainForm.IsHandleCreated, Wait))
            {
                throw new InvalidOperationException("the main window has no handle (the program ended: " + !guiThread.IsAlive + ")");
            }
            return mainForm.Invoke(method);
        }

        private void OptionsBeginInvoke(Delegate method)
        {
            SpinWait.SpinUntil(() => mainForm.IsHandleCreated, Wait);
            mainForm.BeginInvoke(method);
        }

        /// <summary>The shown form of that type or name; null also while the GUI thread changes the open forms.</summary>
        private Form OptionsOpenForm(string name)
        {
            try
            {
                return OpenForms().FirstOrDefault(f => (f.GetType().Name == name || f.Name == name) && f.Visible);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>The shown message box (072's MessageBoxEx) with that text, told from other boxes by it.</summary>
        private Form OptionsMessageBox(string text)
        {
            return (Form)OptionsInvoke((Func<Form>)(() => Application.OpenForms.Cast<Form>()
                .FirstOrDefault(f => f.Name == "MessageBoxExForm" && f.Visible && f.Controls.Find("rtbMessage", true).Single().Text == text)));
        }

        private static Control[] OptionsPages(Form dialog)
        {
            return dialog.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).ToArray();
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void AStartOptionChangedInOptionsIsSavedForTheNextStart()
        {
            // The start option: in the user profile that the next start reads.
            string[] options = running.Program.ChangeStartOption();
            Assert.NotEqual(options[0], options[1]);
            Assert.Equal(options[1], options[2]);
            Assert.Equal(options[1], options[3]);
        }

        [Fact]
        public void ALockingCodeSetWithALockIsAskedWhenTheLockIsChanged()
        {
            object[] results = running.Program.SetAndAskLockingCode("2468");
            Assert.Equal(new object[] { "2468", true, false, true, false }, results);
        }

        [Fact]
        public void TheTooltipPagesRibbonOptionSwitchesTheRibbonsTooltips()
        {
            bool[] shown = running.Program.SwitchRibbonToolTipsOff();
            Assert.Equal(new[] { true, true, false, true }, shown);
        }
    }
}
