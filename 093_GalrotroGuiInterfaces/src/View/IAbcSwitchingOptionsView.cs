using System.Collections.Generic;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
    /// <summary>
    /// The four SwitchingOptions properties map onto the four modes of ISwitchingOptionsModel.
    /// </summary>
    public interface IAbcSwitchingOptionsView
    {

        /// <summary>
        /// Gets or sets the delegate which creates the delay options.
        /// </summary>
        /// <value>The create delay options delegate.</value>
        CreateDelayOrTimeoutOptionsDelegate CreateDelayOptionsDelegate { get; set; }

        /// <summary>
        /// Switching options for data connections.
        /// </summary>
        SwitchingOptions Data { get; set; }

        /// <summary>
        /// Switching options while roaming.
        /// </summary>        
        SwitchingOptions Roaming { get; set; }

        /// <summary>
        /// Switching options for web sessions, used only when IsWebSessionsEnabled is true.
        /// </summary>
        SwitchingOptions WebSessions { get; set; }

        /// <summary>
        /// Switching options for VPN connections.
        /// </summary>        
        SwitchingOptions Vpn { get; set; }

        /// <summary>
        /// Read-only; the value comes from the options set through SetDelayOptions.
        /// </summary>
        int Delay { get; }

        bool IsWebSessionsEnabled { get; set; }

        /// <summary>
        /// Locks the settings so the user can no longer change them in this view.
        /// </summary>
        void LockSettings();

        /// <summary>
        /// The first value is passed on together with the option list, in the same way as the
        /// delegate's parameter.
        /// </summary>
        void SetDelayOptions(int preventWhenNew,
                                    IEnumerable<IOption> delayOptions);

        /// <summary>
        /// Shows the view.
        /// </summary>
        bool ShowView();
    }
}
