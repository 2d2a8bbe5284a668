/*
 * Contract for an adapter that exposes a tray NotifyIcon and raises an event when its tool is
 * clicked.
 */
using System;
using System.Windows.Forms;

namespace Galrotro.Contracts.Common
{
    #region  IConnectionToolAdapter

    public interface IConnectionToolAdapter
    {
        #region Events

        event EventHandler<EventArgs> ToolClicked;

        #endregion

        #region Properties

        NotifyIcon NotificationArea { get; }

        #endregion
    }

    #endregion
}
