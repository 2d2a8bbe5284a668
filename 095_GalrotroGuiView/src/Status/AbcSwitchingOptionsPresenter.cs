/*
 * Opens the ABC switching options dialog, fills it from the models, and writes the user's choices
 * back. The data, roaming, VPN and web-session modes come from the switching options model, the
 * delay list from the delay options model, and whether web sessions can be edited from the status
 * model. The dialog's settings are locked when the locking model reports the Status view as
 * locked. Nothing is saved unless ShowView reports acceptance.
 */
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.Gui.View.Status
{
    internal class AbcSwitchingOptionsPresenter : IAbcSwitchingOptionsPresenter
    {
        private readonly IStatusModel statusModel;
        private readonly ISwitchingOptionsModel switchingOptionsModel;
        private readonly IDelayOptionsModel delayOptionsModel;
        private ILockingModel lockingModel;

        public AbcSwitchingOptionsPresenter(
            IStatusModel statusModel,
            ISwitchingOptionsModel switchingOptionsModel,
            IDelayOptionsModel delayOptionsModel,
            ILockingModel lockingModel)
        {
            this.lockingModel = lockingModel;
            this.statusModel = statusModel;
            this.switchingOptionsModel = switchingOptionsModel;
            this.delayOptionsModel = delayOptionsModel;
        }

        public void ShowAbcOptions()
        {
            IAbcSwitchingOptionsView view = new AbcSwitchingOptionsView();

            view.Data = this.switchingOptionsModel.DataMode;
            view.Roaming = this.switchingOptionsModel.RoamingMode;
            view.Vpn = this.switchingOptionsModel.VpnMode;
            view.WebSessions = this.switchingOptionsModel.WebSessionsMode;
            // The first delay list is built around PreventWhenNew, which is also passed as the
            // current value.
            view.SetDelayOptions(
                this.delayOptionsModel.PreventWhenNew,
                this.delayOptionsModel.CreateDelayOptionsList(this.delayOptionsModel.PreventWhenNew));
            view.IsWebSessionsEnabled = this.statusModel.HasWebSessions;

            // Lets the dialog rebuild its delay list for another delay value through the same
            // model.
            view.CreateDelayOptionsDelegate = (int delay) => this.delayOptionsModel.CreateDelayOptionsList(delay);

            if (lockingModel.LockView("Status"))
            {
                view.LockSettings();
            }

            // A false result leaves every model unchanged.
            if (!view.ShowView())
            {
                return;
            }

            // All five settings are written back on acceptance, whether or not the user changed
            // them.
            this.switchingOptionsModel.SetDataOptions(view.Data);
            this.switchingOptionsModel.SetRoamingOptions(view.Roaming);
            this.switchingOptionsModel.SetVpnOptions(view.Vpn);
            this.switchingOptionsModel.SetWebSessionsOptions(view.WebSessions);
            this.delayOptionsModel.SetDelay(view.Delay);
        }
    }
}
