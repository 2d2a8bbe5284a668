using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.View.Shared;
using QUALALIA.InstanceProvider.Impl;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The priorities dialog's Prompts button (key PrioritiesRibbonTab.Prompts.Edit): the objects configuration's
    /// CommandFactory maps it to 048's ShowPromptsCommand, whose 015 PromptOptionsViewPresenter opens the prompt options
    /// (015's PromptOptionsView) over 101's PromptsModel, and their OK writes the core's user profile.
    /// </summary>
    public partial class MainProgramDomain
    {
        /// <summary>Prompts clicked, the roaming prompt's box toggled and OK: whether the core's user profile asks before
        /// connecting while roaming, and whether it shows the start page after connecting (the test profile's landing page
        /// is not offered), before and after; the roaming prompt is then set back.</summary>
        public bool[] TogglePromptBeforeRoaming()
        {
            var profile = ObjectFactory.GetObject<ICoreInstanceProvider>("CoreInstanceProvider").GetInstanceOf<IL2CoreGuiSeparation>();
            var values = new[] { profile.UserProfileNotificationAskBeforeConnectRoaming, profile.UserProfileNotificationShowLandingPageAfterConnect, false, false };
            ClickTool("Application.Priorities");
            Form priorities = WaitForForm("PrioritiesForm");
            IAsyncResult shown = mainForm.BeginInvoke((Action)(() => RaiseClick((Control)Field(priorities, "buttonEditPrompts"))));
            try
            {
                Form prompts = WaitForForm("PromptOptionsView");
                OnGui(() =>
                {
                    var box = ControlsOf(prompts).OfType<PromptOptionsCheckBox>().Single(b => b.SelectionValue == PromptOptions.Roaming);
                    box.Checked = !box.Checked;
                    return 0;
                });
                PressWlanButton(prompts, "btnOK");
                Check(SpinWait.SpinUntil(() => shown.IsCompleted, Wait), "the prompt options' return");
                values[2] = profile.UserProfileNotificationAskBeforeConnectRoaming;
                values[3] = profile.UserProfileNotificationShowLandingPageAfterConnect;
            }
            finally
            {
                profile.UserProfileNotificationAskBeforeConnectRoaming = values[0];
                OnGui(() => { priorities.Close(); return 0; });
            }

            return values;
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void ThePrioritiesDialogsPromptsSaveTheRoamingPromptThroughTheModel()
        {
            bool[] values = running.Program.TogglePromptBeforeRoaming();
            Assert.Equal(!values[0], values[2]);
            Assert.Equal(values[1], values[3]);
        }
    }
}
