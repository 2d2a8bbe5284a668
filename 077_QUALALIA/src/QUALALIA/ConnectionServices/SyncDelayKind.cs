/*
 * Lists the kinds of synchronous delay. Unspecified is zero, so a default value means no kind was
 * given.
 */
using LogEngine = Galrotro.LogEngine.Logger;
using Tracer = Galrotro.LogEngine.Tracer;

namespace QUALALIA.ConnectionServices
{
    #region SyncDelayKind

    internal enum SyncDelayKind
    {
        Unspecified,
        ManualSelectOperator,
        UssdRequest,
        AutomaticSFNTimeout,
        GetDisconnectionError,
    }

    #endregion SyncDelayKind
}
