using System;
using QUALALIA.InstanceProvider.Impl;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Common;
using IPresenter = Galrotro.Gui.Interfaces.Presenter.ISwitchingPresenter;
using Galrotro.View.Shared;
using System.Diagnostics;

namespace Galrotro.View.Commands
{
    internal class SwitchWindowCommand : ICommand
    {
        /// <summary>
        /// This is a log variable.
        /// </summary>
        private readonly UserInterfaceLog logger = UserInterfaceLog.GetLogger();

        /// <summary>
        /// This holds the switching presenter used to activate a given window.
        /// </summary>
        private IPresenter switchingPresenter;

        #region Implementation of ICommand

        /// <summary>
        /// This method switches window by its given enum.
        /// </summary>
        /// <param name="tag">This field takes an L0StartupWindowType as the first parameter.</param>
        public void Execute(params object[] tag)
        {
            // Null or empty arguments are ignored quietly, since there is no target window to
            // switch to.
            if(tag == null || tag.Length == 0)
            {
                return;
            }

            // Resolved lazily by name on first use and cached for every later call.
            if(this.switchingPresenter == null)
            {
                this.switchingPresenter = ObjectFactory.GetObject<IPresenter>("ViewSwitchingControlPresenter");
            }

            try
            {
                // A first argument that is not an L0StartupWindowType throws here and is logged,
                // not passed on.
                var startPoint = (L0StartupWindowType)tag[0];
                switchingPresenter.SwitchToWindow(startPoint);
            }
            catch(Exception ex) 
            {
                // Failures are swallowed after logging, so the caller cannot tell whether the
                // switch happened.
                logger.Log(TraceLevel.Error, ex, "Unable to switch window");
            }
        }

        #endregion
    }
}
