/*
 * Holds one session action: its type, state and routing, fixed at construction, plus optional
 * results and flags that stay null until the matching step sets them. ToString writes a single log
 * line that names only the values that are set. Being a struct, copies get their own nullable
 * fields but share the same AutoResetEvent object.
 */
#region Using Directives

using System.Linq;
using System.Text;

using Galrotro.Base.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using System.Threading;
    
#endregion

namespace Galrotro.Core.Internals.ServiceManager
{
    /// <summary>
    /// default(SessionAction) leaves startable null, and ToString allows for that.
    /// </summary>
    internal struct SessionAction
    {
        internal readonly SessionActionType actionType;
        internal readonly SessionState state;
        internal readonly SessionRouting routing;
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
        internal SwitchingBehaviourMode? switchingMode;
        internal bool? multipleConnectionsEstablished;
        internal bool? qosCheckEnabled;
        internal bool? simChangeSeen;
        /// <summary>
        /// Created signaled, so the first WaitOne returns at once and resets it; later waits block
        /// until Set is called.
        /// </summary>
        internal AutoResetEvent startable;

        internal SessionAction(
            SessionActionType actionType,
            SessionState state,
            SessionRouting routing)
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
            startable = new AutoResetEvent(true);
        }

        /// <summary>
        /// Output looks like "actionType:A; state:S; routing:R;
        /// startable:System.Threading.AutoResetEvent;". Each result appears only when it is set, in
        /// the order the fields are declared. The buffer starts at 128 characters and grows as
        /// needed.
        /// </summary>
        public override string ToString()
        {
            StringBuilder buf = new StringBuilder(128);
            buf.Append("actionType:").Append(actionType.ToString());
            buf.Append("; state:").Append(state.ToString());
            buf.Append("; routing:").Append(routing.ToString());
            if (determineRoutingResult.HasValue) buf.Append("; determineRoutingResult:").Append(determineRoutingResult);
            if (checkAnchorPoint1Result.HasValue) buf.Append("; checkAnchorPoint1Result:").Append(checkAnchorPoint1Result);
            if (checkAnchorPoint2Result.HasValue) buf.Append("; checkAnchorPoint2Result:").Append(checkAnchorPoint2Result);
            if (skipAnchorPoint2Result.HasValue) buf.Append("; skipAnchorPoint2Result:").Append(skipAnchorPoint2Result);
            if (openBrowserResult.HasValue) buf.Append("; openBrowserResult:").Append(openBrowserResult);
            if (checkIntranetResult.HasValue) buf.Append("; checkIntranetResult:").Append(checkIntranetResult);
            if (setRoutingTableResult.HasValue) buf.Append("; setRoutingTableResult:").Append(setRoutingTableResult);
            if (resetRoutingTableResult.HasValue) buf.Append("; resetRoutingTableResult:").Append(resetRoutingTableResult);
            if (checkQosHighResult.HasValue) buf.Append("; checkQosHighResult:").Append(checkQosHighResult);
            if (checkQosLowResult.HasValue) buf.Append("; checkQosLowResult:").Append(checkQosLowResult);
            if (reCheckQosHighResult.HasValue) buf.Append("; reCheckQosHighResult:").Append(reCheckQosHighResult);
            if (reCheckQosLowResult.HasValue) buf.Append("; reCheckQosLowResult:").Append(reCheckQosLowResult);
            if (resetQosCheckResult.HasValue) buf.Append("; resetQosCheckResult:").Append(resetQosCheckResult);
            // For nullable values, a != null test is the same as HasValue, so every nullable field
            // here is checked the same way.
            if (switchingMode != null) buf.Append("; switchingMode:").Append(switchingMode);
            if (multipleConnectionsEstablished != null) buf.Append("; multipleConnectionsEstablished:").Append(multipleConnectionsEstablished);
            if (qosCheckEnabled != null) buf.Append("; qosCheckEnabled:").Append(qosCheckEnabled);
            if (simChangeSeen != null) buf.Append("; simChangeSeen:").Append(simChangeSeen);
            // AutoResetEvent does not override ToString, so its type name is printed rather than
            // its signaled state.
            if (startable != null) buf.Append("; startable:").Append(startable);
            buf.Append(";");
            return buf.ToString();
        }
    }
}
