using System;
using System.Linq;
using System.Windows.Forms;
using Galrotro.LogEngine;
using Galrotro.View.Shared;
using QUALALIA.InstanceProvider.Impl;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// Tools whose keys the objects configuration's CommandFactory maps: the application menu's Help (048's
    /// ViewHelpCommand), the Status tab's Assistant (048's LaunchAbcWizardCommand: 030's wizard over the ABC help pages)
    /// and the priorities dialog's WiFi button (094's ShowAvailableWlansCommand).
    /// </summary>
    public partial class MainProgramDomain
    {
        private void ClickTool(string key)
        {
            var tool = (ToolbarButton)ObjectFactory.GetObject<Toolbar>("Toolbar").Tools[key];
            mainForm.BeginInvoke((Action)tool.InvokeToolClick);
        }

        private bool logOpen;

        /// <summary>The log files opened as the program's StartUp opens them (the fixture runs the program without it), once:
        /// each open starts the file anew, and a line written meanwhile was lost. The default log file's name.</summary>
        private string OpenLog()
        {
            if (!logOpen)
            {
                LoggerProvider.OpenAllLoggers();
                logOpen = true;
            }

            return LoggerProvider.GetDefaultLogFileName();
        }

        /// <summary>Help clicked over the Status page: the log line of the help call (no help file is installed).</summary>
        public string ClickHelpOverStatusPage()
        {
            ShowAdvancedPage("StatusRibbonTab", "StatusPresenter");
            string log = OpenLog();
            ClickTool("Application.Help");
            return LogEngineTests.WaitForLine(log, "ShowHelp:");
        }

        /// <summary>The Assistant clicked: the wizard's texts on its first page and after Next; then Cancel: whether it shows.</summary>
        public string[][] WalkAbcAssistant()
        {
            ShowAdvancedPage("StatusRibbonTab", "StatusPresenter");
            ClickTool("StatusRibbonTab.Abc.Wizard");
            Form wizard = WaitForForm("WizardView");
            return OnGui(() =>
            {
                string[] first = Texts(wizard).ToArray();
                ((Button)Field(wizard, "buttonNext")).PerformClick();
                string[] next = Texts(wizard).ToArray();
                ((Button)Field(wizard, "buttonCancel")).PerformClick();
                return new[] { first, next, new[] { wizard.Visible.ToString() } };
            });
        }

        /// <summary>The priorities dialog's WiFi button clicked: the available-WLAN window opens; it and the dialog are closed.</summary>
        public void OpenAvailableWlansFromPriorities()
        {
            ClickTool("Application.Priorities");
            Form dialog = WaitForForm("PrioritiesForm");
            mainForm.BeginInvoke((Action)((Button)Field(dialog, "buttonSelectWiFi")).PerformClick);
            PressWlanButton(WaitForForm("ViewAvailableWlans"), "btnCancel");
            OnGui(() => { dialog.Close(); return 0; });
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void HelpRunsTheHelpCallForTheSelectedPage()
        {
            Assert.Contains("Param=ViewStatus;Cmd=Topic", running.Program.ClickHelpOverStatusPage());
        }

        [Fact]
        public void TheAssistantOpensTheAbcWizardWhoseNextAndCancelWork()
        {
            string[][] wizard = running.Program.WalkAbcAssistant();
            Assert.Contains("Always Best Connected help", wizard[0]);
            Assert.Contains("Welcome", wizard[0]);
            Assert.Contains("Connection behaviour", wizard[1]);
            Assert.Equal("False", wizard[2][0]);
        }

        [Fact]
        public void ThePrioritiesDialogsWiFiButtonOpensTheAvailableWlans()
        {
            running.Program.OpenAvailableWlansFromPriorities();
        }
    }
}
