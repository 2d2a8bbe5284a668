/*
 * Payload of AbcNotification: a type plus the first connections being established and broken.
 */
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    public interface IL2AbcNotificationInfo
    {
        #region properties

        L2AbcNotificationType Type { get; }

        IL2Connection FirstBeingEstablished { get; }

        IL2Connection FirstBeingBroken { get; }

        #endregion
    }
}
