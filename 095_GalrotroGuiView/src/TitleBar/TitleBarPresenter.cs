using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.Gui.View.TitleBar
{
    /// <summary>
    /// Logic for the title bar, for the presence of the switch button
    /// view and the scope of the switch button
    /// </summary>
    internal class TitleBarPresenter
    {
        #region Fields
        private readonly IEnumerable<ITitleView> titleViews;

        /// <summary>
        /// Applies the same switch button visibility to every title view.
        /// </summary>
        private void EnableSwitching(bool enabled)
        {
            foreach (var titleView in titleViews)
            {
                titleView.AllowSwitching = enabled;
            }
        }
        #endregion

        #region ctor
        /// <summary>
        /// Switching availability comes from the operator profile and is applied once at
        /// construction; later profile changes are not picked up here.
        /// </summary>
        internal TitleBarPresenter(ICoreInstanceProvider coreInstanceProvider, IEnumerable<ITitleView> titleViews)
        {
            var coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            var enabled = coreGuiSeparation.OpcoProfileMiscSwitchingEnabled;
            this.titleViews = titleViews;
            EnableSwitching(enabled);
        }
        #endregion
    }
}
