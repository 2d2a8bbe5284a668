using Galrotro.Base.Contracts;
using Galrotro.Contracts.Common;

namespace Galrotro.Contracts.Model
{
    // Model for control "Taskbar"
    public interface ITaskbarModel
    {
        // Returns the assembly name of the Taskbar - modul
        string TaskbarAssemblyName { get; }
        /// <summary>
        /// Supplies all taskbar parts in one call; isSupported tells the model whether taskbar
        /// features are available.
        /// </summary>
        void InitTaskBarFeatures(bool isSupported, INotificationArea notification, ITaskBar taskBar, ITaskBarProgressBar progressbar, IBalloonView balloon);
        INotificationOverlayArea NotificationModel { get; set; }
        ITaskBar Taskbar { get; }                               // IBS2 - taskbar object
        /// <summary>
        /// The progress events mark the start and end of taskbar progress indication.
        /// </summary>
        event MisaliaAction StartProgressbar;                            // Taskbar starts blinking
        event MisaliaAction FinishProgressbar;                           // Taskbar is stoped
    }
}
