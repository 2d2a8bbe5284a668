namespace Galrotro.View.Status
{
    using Galrotro.Contracts.Model;
    using Galrotro.Contracts.Presenter;
    using Galrotro.Contracts.View;

    /// <summary>
    /// This is presenter responsible for abc switching user interaction.
    /// </summary>
    internal class AbcSwitchingOptionsPresenter : IAbcSwitchingOptionsPresenter
    {
        #region Fields and Properties

        /// <summary>
        /// Gets model for Status module.
        /// </summary>
        private readonly IStatusModel statusModel;

        /// <summary>
        /// Gets model for Switching Options module.
        /// </summary>
        private readonly ISwitchingOptionsModel switchingOptionsModel;

        /// <summary>
        /// Gets model for delay switching options.
        /// </summary>
        private readonly IDelayOptionsModel delayOptionsModel;
        
        /// <summary>        
        /// ILockingModel 
        /// </summary>
        private ILockingModel lockingModel;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AbcSwitchingOptionsPresenter"/> class.
        /// </summary>
        /// <param name="statusModel">Model for Status module.</param>
        /// <param name="switchingOptionsModel">Model for Switching Options module.</param>
        /// <param name="delayOptionsModel">Model for delay switching options.</param>
        /// <param name="lockingModel">ILockingModel.</param>
        public AbcSwitchingOptionsPresenter(IStatusModel statusModel, ISwitchingOptionsModel switchingOptionsModel,
            IDelayOptionsModel delayOptionsModel, ILockingModel lockingModel)
        {
            this.lockingModel = lockingModel;
            this.statusModel = statusModel;
            this.switchingOptionsModel = switchingOptionsModel;
            this.delayOptionsModel = delayOptionsModel;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Show the view for advance bearer configuration.
        /// </summary>
        public void ShowAbcOptions()
        {
            IAbcSwitchingOptionsView view = new AbcSwitchingOptionsView();

            view.Data = this.switchingOptionsModel.DataMode;
            view.Roaming = this.switchingOptionsModel.RoamingMode;
            view.Vpn = this.switchingOptionsModel.VpnMode;
            view.WebSessions = this.switchingOptionsModel.WebSessionsMode;
            // The delay list is built from the current PreventWhenNew value, so the options the
            // dialog first shows match the saved delay.
            view.SetDelayOptions(this.delayOptionsModel.PreventWhenNew,
                this.delayOptionsModel.CreateDelayOptionsList(this.delayOptionsModel.PreventWhenNew));
            // Web session choices are enabled only when the status model reports web sessions.
            view.IsWebSessionsEnabled = this.statusModel.HasWebSessions;
            // The view calls back through this delegate to rebuild the delay list for another
            // delay value, which keeps list creation in the delay model rather than in the view.
            view.CreateDelayOptionsDelegate = (delay) => { return this.delayOptionsModel.CreateDelayOptionsList(delay); };

            // Locking is applied after the fields are filled, so a locked dialog still shows the
            // saved values.
            if (this.lockingModel.LockView("Status"))
            {
                view.LockSettings();
            }

            // If the view reports no confirmation, the method returns before any model setter
            // runs, so cancelling leaves every saved setting unchanged.
            if (!view.ShowView())
            {
                return;
            }

            // The four switching modes are saved before the delay, in the same order the view was
            // filled.
            this.switchingOptionsModel.SetDataOptions(view.Data);
            this.switchingOptionsModel.SetRoamingOptions(view.Roaming);
            this.switchingOptionsModel.SetVpnOptions(view.Vpn);
            this.switchingOptionsModel.SetWebSessionsOptions(view.WebSessions);

            this.delayOptionsModel.SetDelay(view.Delay);
        }

        #endregion
    }
}
