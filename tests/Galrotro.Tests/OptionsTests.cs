using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Factory;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;
using QUALALIA.InstanceProvider.Impl;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The main program with its Options dialog as the application menu opens it: the menu's Options
    /// tool runs, through the objects configuration's CommandFactory entry, 048's OptionsCommand, which asks for 095's
    /// OptionPresenter by name; its pages on 094's models show in 121's dialog.
    /// </summary>
    public partial class MainProgramDomain
    {
        /// <summary>The application menu's Options tool clicked: the dialog's page names, then the start option its
        /// start-and-exit page shows and the one the core's profile holds; the dialog is then cancelled.</summary>
        public string[] OpenOptions()
        {
            var tool = (ToolbarButton)ObjectFactory.GetObject<Toolbar>("Toolbar").Tools["Application.Options"];
            GuiFactory.GuiAdapter.MainForm.BeginInvoke((Action)tool.InvokeToolClick);
            Form dialog = null;
            Assert.True(SpinWait.SpinUntil(() => (dialog = OpenForms().FirstOrDefault(f => f.GetType().Name == "OptionView" && f.Visible)) != null, Wait));
            return (string[])dialog.Invoke((Func<string[]>)(() =>
            {
                ListBox pages = dialog.Controls.OfType<ListBox>().Single();
                Control[] controls = dialog.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).ToArray();
                var startAndExit = controls.OfType<IStartAndExitView>().Single();
                var profile = ObjectFactory.GetObject<ICoreInstanceProvider>("CoreInstanceProvider").GetInstanceOf<IStartAndExitModel>();
                string[] texts = pages.Items.Cast<string>().Concat(new[] { startAndExit.StartOptions.ToString(), profile.StartMode.ToString() }).ToArray();
                ((Button)dialog.Controls.Find("btnCancel", true).Single()).PerformClick();
                return texts;
            }));
        }
    }
}
