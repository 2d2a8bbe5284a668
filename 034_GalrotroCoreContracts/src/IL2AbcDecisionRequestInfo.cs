/*
 * Payload raised with IL2AbcHandler.AbcDecisionRequest. It carries a type, an integer Id, a mode,
 * a reason and three IL2Connection references.
 */
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    public interface IL2AbcDecisionRequestInfo
    {
        #region properties

        L2AbcNotificationType Type { get; }

        int Id { get; }

        SwitchingBehaviourMode Mode { get; }

        L2AbcPromptReason Reason { get; }

        IL2Connection FirstToBeEstablished { get; }

        IL2Connection FirstToBeBroken { get; }

        IL2Connection FirstEstablished { get; } 

        #endregion
    }
}
