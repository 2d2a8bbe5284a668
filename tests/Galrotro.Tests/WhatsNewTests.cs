using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Galrotro.DataAccessor;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Presenter;
using QUALALIA.InstanceProvider.Impl;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>The What's New screen (131's views under 095's WelcomeScreenPresenter), which the program opens after the main window's first show.</summary>
    public partial class MainProgramDomain
    {
        /// <summary>
        /// The screen opened as 118's SwitchingPresenter opens it after the main window's first show (the objects configuration's
        /// WelcomeScreenPresenter), for an operator whose profile shows it (Misc/ShowWelcomeScreen, off in the test profile) and
        /// a user who keeps it on: its title, whether it and its page show, the page its browser is given (Mono's WebBrowser
        /// has no engine here: the page is not drawn); then its Close button: whether it still shows. The flags are put back.
        /// </summary>
        public string[] OpenAndCloseWhatsNew()
        {
            return (string[])mainForm.Invoke((Func<string[]>)(() =>
            {
                var misc = OpcoSettings.Profile.Misc;
                var model = ObjectFactory.GetObject<IWelcomeScreenModel>("WelcomeScreenModel");
                bool operatorShows = misc.ShowWelcomeScreen, userShows = model.ShowAtStartup;
                misc.ShowWelcomeScreen = model.ShowAtStartup = true;
                try
                {
                    ObjectFactory.GetObject<IWelcomeScreenPresenter>("WelcomeScreenPresenter").ShowWelcomeScreen();
                    Form screen = OpenForms().Single(form => form.GetType().Name == "WelcomeScreen");
                    Control page = Controls(screen).Single(control => control.GetType().Name == "NewFeaturesView");
                    string[] seen = { screen.Text, screen.Visible.ToString(), page.Visible.ToString(), model.WhatsNewUrl, null };
                    ((Button)Controls(page).Single(control => control.Name == "buttonClose")).PerformClick();
                    seen[4] = screen.Visible.ToString();
                    return seen;
                }
                finally
                {
                    misc.ShowWelcomeScreen = operatorShows;
                    model.ShowAtStartup = userShows;
                }
            }));
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void TheWhatsNewScreenShowsTheOperatorsPageAndCloses()
        {
            string[] screen = running.Program.OpenAndCloseWhatsNew();
            Assert.Equal(new[] { "Galrotro Mobile Broadband", "True", "True" }, screen.Take(3));
            Assert.Contains("What's new in Galrotro Mobile Broadband for Test Network.", File.ReadAllText(screen[3]));
            Assert.Equal("False", screen[4]);
        }
    }
}
