namespace Galrotro.Gui.Model.Options
{
    using Galrotro.Base.Contracts;
    using Galrotro.Contracts.Model;
    using Galrotro.Core.Contracts;

    /// <summary>
    /// Presentation Model for Options dialog Managed ToolTip tab.
    /// </summary>
    internal class ManagedToolTipModel : OptionsModelBase, IManagedToolTipModel
    {
        #region Constructors.

        /// <summary>
        /// Creates ManagedToolTipModel instance.
        /// </summary>
        /// <param name="coreInstanceProvider">Instance provider providing access to the core. Needed to obtain modelLock.</param>
        public ManagedToolTipModel(ICoreInstanceProvider coreInstanceProvider)
            : base(coreInstanceProvider, L0LockMode.Notification)
        {
        }

        #endregion

        #region Interface methods: IManagedToolTipModel.

        /// <summary>
        /// ToolTip location has been changed.
        /// </summary>
        public event MisaliaAction ToolTipLocationChanged;

        /// <summary>
        /// Gets or sets ToolTip location.
        /// </summary>
        public L0ToolTipLocation ToolTipLocation
        {
            get
            {
                return this.coreGuiSeparation.UserProfileGuiToolTipLocation;
            }

            set
            {
                // Setting the property always raises the change event, even when the new value
                // equals the stored one.
                this.OnToolTipLocationChanged(value);
            }
        }

        #endregion

        #region Private methods.

        /// <summary>
        /// Stores the new ToolTip location and raises the change event.
        /// </summary>
        /// <param name="location">Location of the ToolTip.</param>
        private void OnToolTipLocationChanged(L0ToolTipLocation location)
        {
            // Store the value first so handlers reading ToolTipLocation see the new location.
            this.coreGuiSeparation.UserProfileGuiToolTipLocation = location;
            // Copy the delegate so an unsubscribe between the null check and the call cannot cause
            // a null invocation.
            var handler = this.ToolTipLocationChanged;
            if (handler != null)
            {
                handler();
            }
        }

        #endregion
    }
}
