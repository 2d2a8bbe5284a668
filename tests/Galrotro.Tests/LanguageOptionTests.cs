using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Platform;
using QUALALIA.InstanceProvider.Impl;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The Options dialog's language page (095's LanguagePresenter on 094's LanguageModel): a changed language asks
    /// the restart question (CommonDialogsPresenter's message box); its Yes stores the language in the user's registry
    /// (HKCU CurrentLanguage), which LanguageData reads at the next start, and asks the program to quit for its restart.
    /// </summary>
    public partial class MainProgramDomain
    {
        /// <summary>The language page shown and switched between the system language and the stored language, OK, and the
        /// restart question answered Yes. Returns the language stored before, whether the restart was asked, the language the
        /// next start reads, and whether the page's note (its table in front) left the languages' table uncovered. The
        /// program's quit for the restart is held back (the program is shared), and the language, the model's restart and the
        /// quit are set back.</summary>
        public string[] ChangeLanguage()
        {
            var core = ObjectFactory.GetObject<ICoreInstanceProvider>("CoreInstanceProvider").GetInstanceOf<IL2CoreGuiSeparation>();
            ILanguageData languages = core.EnvironmentLanguages;
            string before = languages.CurrentLanguage;
            FieldInfo quitField = core.GetType().GetField("_optionModelWantsRestart", BindingFlags.NonPublic | BindingFlags.Instance);
            object quit = quitField.GetValue(core);
            bool restartAsked = false;
            quitField.SetValue(core, (Action)(() => restartAsked = true));
            Form question = null;
            try
            {
                // The question's box (072's MessageBoxEx) is told from other boxes by its text (read on the GUI thread,
                // which reads the messages too).
                string text = (string)OptionsInvoke((Func<string>)(() => languages.ReadMessage(MessageID.RestartApplicationDueLanguageChange).Text));
                Form dialog = OptionsShow();
                bool uncovered = (bool)OptionsInvoke((Func<bool>)(() =>
                {
                    ILanguageView page = OptionsPages(dialog).OfType<ILanguageView>().Single();
                    var control = (Control)page;
                    dialog.Controls.OfType<ListBox>().Single().SelectedIndex = control.Parent.Controls.IndexOf(control);
                    page.UseSystemLanguage = !page.UseSystemLanguage;
                    return !control.Controls.Find("tableLayoutPanel", true).Single().Bounds.IntersectsWith(control.Controls.Find("tableLayoutPanel1", true).Single().Bounds);
                }));
                OptionsClick(dialog, "btnOK");
                if (!SpinWait.SpinUntil(() => (question = OptionsMessageBox(text)) != null, Wait))
                {
                    throw new TimeoutException("the restart question did not show");
                }

                OptionsClick(question, "button0");
                // The answer goes back to the thread that asked, which then stores the language and asks for the restart.
                SpinWait.SpinUntil(() => restartAsked, Wait);
                OptionsClose(dialog);
                return new[] { before, restartAsked.ToString(), RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "CurrentLanguage", true), uncovered.ToString() };
            }
            finally
            {
                if (question != null)
                {
                    OptionsInvoke((Action)(() => { if (question.Visible) { question.Close(); } }));
                }

                OptionsCancel("OptionView");
                languages.CurrentLanguage = before;
                var options = ObjectFactory.GetObject<IDialogPresenter>("OptionPresenter");
                var presenters = (IEnumerable)options.GetType().GetField("presenters", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(options);
                presenters.Cast<IDialogPagePresenter>().Single(p => p.OptionsModel is Galrotro.Gui.Interfaces.Model.ILanguageModel).OptionsModel.Restart = false;
                quitField.SetValue(core, quit);
            }
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void ALanguageChangedInOptionsIsSavedForTheNextStart()
        {
            string[] results = running.Program.ChangeLanguage();
            // The languages shown, the restart question answered Yes: a restart asked, and the other choice stored for the next start.
            Assert.Equal("True", results[3]);
            Assert.Equal("True", results[1]);
            Assert.Equal(results[0] == "UseSystemLanguage" ? "2057" : "UseSystemLanguage", results[2]);
        }
    }
}
