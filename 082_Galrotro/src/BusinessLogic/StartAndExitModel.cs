/*
 * Exposes the GUI start mode, exit mode and ask-before-exit option as read-write properties that
 * go straight to MisaliaSettings.Profile on every access, so the class keeps no state of its own.
 * One shared instance is handed out through GetInstance.
 */
using Galrotro.Core.Contracts;
using Galrotro.DataAccessor;
using Galrotro.Platform;
using static Galrotro.Platform.OPCO;
using Galrotro.Data;
using Galrotro.Base.Contracts;

namespace Galrotro.BusinessLogic
{
    class StartAndExitModel : IStartAndExitModel
    {
        internal static StartAndExitModel GetInstance(IGuiVisibles visibles)
        {
            // Creation happens under a lock, so concurrent first calls get the same instance. The
            // visibles argument only matters on the first call, and the constructor does not keep
            // it.
            lock(singletonLock)
            {
                if (instance==null)
                {
                    instance = new StartAndExitModel(visibles);
                }
                return instance;
            }

        }

        private StartAndExitModel(IGuiVisibles visibles)
        {
            
        }

        private static readonly object singletonLock = new object();
        private static StartAndExitModel instance = null;

        #region IStartAndExitModel Members

        public QualaliaExitMode ExitMode
        {
            get
            {
                return MisaliaSettings.Profile.Gui.Exit;
            }
            set
            {
                MisaliaSettings.Profile.Gui.Exit = value;
            }
        }

        public L0QualaliaStartMode StartMode
        {
            get
            {
                return MisaliaSettings.Profile.Gui.Start;
            }
            set
            {
                MisaliaSettings.Profile.Gui.Start = value;
            }
        }

        public bool AskBeforeClosing
        {
            get
            {
                // Stored under the profile's Notification section rather than under Gui like the
                // other two properties.
                return MisaliaSettings.Profile.Notification.AskBeforeExitingMobileConnection;
            }
            set
            {
                MisaliaSettings.Profile.Notification.AskBeforeExitingMobileConnection = value;

            }
        }
        #endregion
    }
}
