/*
 * Describes one session action: its type, the session state and routing it applies to, and slots
 * for the results of each check and routing step done for it. Every result and option field is
 * nullable and starts as null, meaning not yet set. ToString writes the three fixed values and
 * then only the fields that hold a value, for logging. The startable event is created signalled,
 * so the first wait on it returns at once and resets it.
 */
using System.Threading;
using Galrotro.Core.Interfaces;

namespace Galrotro.Core.Internals.ServiceManager
{
    /// <summary>
    /// As a struct, copies have their own result fields but share the same startable event. A
    /// result set on a copy does not show in the original.
    /// </summary>
    internal struct SessionAction
    {
        /// <summary>
        /// Fixed at construction; only the nullable fields below change afterwards.
        /// </summary>
        internal readonly SessionActionType actionType;
        internal readonly SessionState state;
        internal readonly SessionRouting routing;

        /// <summary>
        /// Null means the step has not produced a result yet; ToString leaves such fields out.
        /// </summary>
        internal ExtremelySimpleActionResult? determineRoutingResult;
        internal CheckAnchorPointResult? checkAnchorPoint1Result;
        internal CheckAnchorPointResult? checkAnchorPoint2Result;
        internal SimpleActionResult? skipAnchorPoint2Result;
        internal SimpleActionResult? openBrowserResult;
        internal CheckIntranetResult? checkIntranetResult;
        internal SetRoutingTableResult? setRoutingTableResult;
        internal ExtremelySimpleActionResult? resetRoutingTableResult;
        internal CheckQosResult? checkQosHighResult;
        internal CheckQosResult? checkQosLowResult;
        internal ExtremelySimpleActionResult? reCheckQosHighResult;
        internal ExtremelySimpleActionResult? reCheckQosLowResult;
        internal ExtremelySimpleActionResult? resetQosCheckResult;
       
        /// <summary>
        /// Options recorded for this action, each null until it is set.
        /// </summary>
        internal Galrotro.Data.SwitchingBehaviourMode? switchingMode;
        internal bool? multipleConnectionsEstablished;
        internal bool? qosCheckEnabled;
        internal bool? simChangeSeen;

        /// <summary>
        /// Created by the constructor; a default-initialized SessionAction has it null, which
        /// ToString checks for.
        /// </summary>
        internal AutoResetEvent startable;

        internal SessionAction(SessionActionType actionType, SessionState state, SessionRouting routing)
        {
            this.actionType = actionType;
            this.state = state;
            this.routing = routing;
            determineRoutingResult = null;
            checkAnchorPoint1Result = null;
            checkAnchorPoint2Result = null;
            skipAnchorPoint2Result = null;
            openBrowserResult = null;
            checkIntranetResult = null;
            setRoutingTableResult = null;
            resetRoutingTableResult = null;
            checkQosHighResult = null;
            checkQosLowResult = null;
            reCheckQosHighResult = null;
            reCheckQosLowResult = null;
            resetQosCheckResult = null;
            switchingMode = null;
            multipleConnectionsEstablished = null;
            qosCheckEnabled = null;
            simChangeSeen = null;
            // AutoResetEvent(true) starts signalled: one WaitOne passes immediately and resets it,
            // so a second waiter blocks until Set is called.
            startable = new AutoResetEvent(true);
        }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder(128);
            sb.Append("actionType:").Append(actionType.ToString());
            sb.Append("; state:").Append(state.ToString());
            sb.Append("; routing:").Append(routing.ToString());
            // Appending a nullable that has a value appends that value's text; e.g. a set
            // qosCheckEnabled of true adds "; qosCheckEnabled:True".
            if (determineRoutingResult != null)
            {
                sb.Append("; determineRoutingResult:").Append(determineRoutingResult);
            }
            if (checkAnchorPoint1Result != null)
            {
                sb.Append("; checkAnchorPoint1Result:").Append(checkAnchorPoint1Result);
            }
            if (checkAnchorPoint2Result != null)
            {
                sb.Append("; checkAnchorPoint2Result:").Append(checkAnchorPoint2Result);
            }
            if (skipAnchorPoint2Result != null)
            {
                sb.Append("; skipAnchorPoint2Result:").Append(skipAnchorPoint2Result);
            }
            if (openBrowserResult != null)
            {
                sb.Append("; openBrowserResult:").Append(openBrowserResult);
            }
            if (checkIntranetResult != null)
            {
                sb.Append("; checkIntranetResult:").Append(checkIntranetResult);
            }
            if (setRoutingTableResult != null)
            {
                sb.Append("; setRoutingTableResult:").Append(setRoutingTableResult);
            }
            if (resetRoutingTableResult != null)
            {
                sb.Append("; resetRoutingTableResult:").Append(resetRoutingTableResult);
            }
            if (checkQosHighResult != null)
            {
                sb.Append("; checkQosHighResult:").Append(checkQosHighResult);
            }
            if (checkQosLowResult != null)
            {
                sb.Append("; checkQosLowResult:").Append(checkQosLowResult);
            }
            if (reCheckQosHighResult != null)
            {
                sb.Append("; reCheckQosHighResult:").Append(reCheckQosHighResult);
            }
            if (reCheckQosLowResult != null)
            {
                sb.Append("; reCheckQosLowResult:").Append(reCheckQosLowResult);
            }
            if (resetQosCheckResult != null)
            {
                sb.Append("; resetQosCheckResult:").Append(resetQosCheckResult);
            }
            if (switchingMode != null)
            {
                sb.Append("; switchingMode:").Append(switchingMode);
            }
            if (multipleConnectionsEstablished != null)
            {
                sb.Append("; multipleConnectionsEstablished:").Append(multipleConnectionsEstablished);
            }
            if (qosCheckEnabled != null)
            {
                sb.Append("; qosCheckEnabled:").Append(qosCheckEnabled);
            }
            if (simChangeSeen != null)
            {
                sb.Append("; simChangeSeen:").Append(simChangeSeen);
            }
            if (startable != null)
            {
                // The event is appended through its ToString, which shows its type rather than its
                // signalled state.
                sb.Append("; startable:").Append(startable);
            }
            // A trailing semicolon ends every string, e.g. "actionType:X; state:Y; routing:Z;
            // startable:...;" for a freshly built action.
            sb.Append(";");
            return sb.ToString();
        }
    }
}
