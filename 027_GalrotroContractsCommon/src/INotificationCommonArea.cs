/*
 * Declares notification kinds and a contract that turns connection data into balloon text and
 * reports which kind of balloon was clicked.
 */
using System;
using Galrotro.Data;
using Galrotro.Platform;

namespace Galrotro.Contracts.Common
{
    public enum NotificationType
    {
        Unknown,
        Connect,
        Disconnect,
        Switch
    }

    public interface INotificationCommonArea
    {
        #region Events

        event EventHandler<GenericEventArgs<NotificationType>> BalloonOfTypeClicked;

        #endregion

        #region Methods

        string ProvideMessageForBalloon(ConnectionData cd);

        #endregion Methods
    }
}
