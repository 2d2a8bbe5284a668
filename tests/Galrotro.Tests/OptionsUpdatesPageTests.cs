using System;
using System.Linq;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.View;
using QUALALIA.InstanceProvider.Impl;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The Options dialog's updates page (095's UpdatesPresenter on 094's UpdatesModel, whose internet check is 047's
    /// EnhancedConnectionDetection): it shows the update interval of the user's profile.
    /// </summary>
    public partial class MainProgramDomain
    {
        /// <summary>The profile's update interval set to another one, then the Options dialog opened: the interval set and
        /// the one the updates page shows; the dialog is cancelled and the interval set back.</summary>
        public string[] UpdatesPageInterval()
        {
            var core = ObjectFactory.GetObject<ICoreInstanceProvider>("CoreInstanceProvider").GetInstanceOf<IL2CoreGuiSeparation>();
            UpdateMode before = core.MisaliaSettingsProfileUpdateMobileConnectUpdate;
            UpdateMode chosen = before == UpdateMode.Monthly ? UpdateMode.Never : UpdateMode.Monthly;
            core.MisaliaSettingsProfileUpdateMobileConnectUpdate = chosen;
            try
            {
                Form dialog = OptionsShow();
                string shown = (string)OptionsInvoke((Func<string>)(() => OptionsPages(dialog).OfType<IUpdatesView>().Single().Updates.ToString()));
                OptionsClick(dialog, "btnCancel");
                OptionsClose(dialog);
                return new[] { chosen.ToString(), shown };
            }
            finally
            {
                OptionsCancel("OptionView");
                core.MisaliaSettingsProfileUpdateMobileConnectUpdate = before;
            }
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void TheOptionsUpdatesPageShowsTheProfilesUpdateInterval()
        {
            string[] interval = running.Program.UpdatesPageInterval();
            Assert.Equal(interval[0], interval[1]);
        }
    }
}
