/*
 * Builds account and market segment view data on request, logging each call together with the
 * caller taken from the stack. Every call returns a new AccountAndMarketSegmentViewData built from
 * the askMarketSegment flag, and nothing is cached between calls.
 */
using System.Diagnostics;
using Galrotro.Common;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace Galrotro.BusinessLogic
{
	#region Class SecondaryWindows declaration
	internal class SecondaryWindows : ISecondaryWindows
	{
        #region Fields
	    private readonly Logger logger;

        #endregion

        #region Class SecondaryWindows constructor
		internal SecondaryWindows()
		{
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Device);
		}
		#endregion

        #region ISecondaryWindows Members

        public IAccountAndMarketSegmentViewData SupplyAccountAndMarketSegments(bool askMarketSegment)
        {
            logger.Log(TraceLevel.Info, "SupplyAccountAndMarketSegments:{0} called from {1}", askMarketSegment.ToString(), StackHandler.GetCaller());
            return new AccountAndMarketSegmentViewData(askMarketSegment);
        }

        #endregion
    }
	#endregion
}
