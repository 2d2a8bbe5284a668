using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Galrotro.View.Shared;
using QUALALIA.InstanceProvider.Impl;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The standard window's help box (127's View, the application menu that 118's ApplicationButtonMenuPresenter hands
    /// it) and its branding's "Own number" link (036's BrandingView, 095's BrandingPresenter, 094's OwnNumberHelpCommand).
    /// </summary>
    public partial class MainProgramDomain
    {
        private static void RaiseClick(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>The standard window's help box clicked: the captions of the menu it opens; then the menu's Options
        /// clicked: the Options dialog opens, and is cancelled.</summary>
        public string[] UseOptionsFromTheHelpBox()
        {
            ShowStandardWindow();
            Control helpBox = ObjectFactory.GetObject<ViewFormBase>("StandardView").UserControlBox.HelpBox;
            ContextMenuStrip menu = null;
            string[] captions = OnGui(() =>
            {
                RaiseClick(helpBox);
                menu = helpBox.ContextMenuStrip;
                Check(menu.Visible, "the menu shows");
                return menu.Items.Cast<ToolStripItem>().Select(item => item.Text).ToArray();
            });
            mainForm.BeginInvoke((Action)menu.Items.Cast<ToolStripItem>().Single(item => item.Text == "Options").PerformClick);
            Form dialog = WaitForForm("OptionView");
            dialog.Invoke((Action)((Button)dialog.Controls.Find("btnCancel", true).Single()).PerformClick);
            return captions;
        }

        /// <summary>The standard window's "Own number" link (shown while no own number is known) clicked: the log line
        /// of the own-number help call (no help file is installed).</summary>
        public string ClickOwnNumberLink()
        {
            ShowStandardWindow();
            string log = OpenLog();
            var link = (Control)Field(ObjectFactory.GetObject<object>("StandardBrandingView"), "linkLabelOwnNumberHelp");
            Check(OnGui(() => { RaiseClick(link); return link.Visible; }), "the link shows");
            return LogEngineTests.WaitForLine(log, "ShowOwnNumberHelp:");
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void TheStandardWindowsHelpBoxOpensTheApplicationMenuWhoseOptionsOpensTheOptionsDialog()
        {
            Assert.Equal(new[] { "&Help", "Options", "Connections", "Prepay" }, running.Program.UseOptionsFromTheHelpBox());
        }

        [Fact]
        public void TheOwnNumberLinkRunsTheOwnNumberHelp()
        {
            Assert.Contains("Param=OwnNumber;Cmd=Topic", running.Program.ClickOwnNumberLink());
        }
    }
}
