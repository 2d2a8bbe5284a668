/*
 * Raises dialog requests for choosing an account and market segment. Each request builds a fresh
 * AccountAndMarketSegmentViewData from the injected opco data and mobile core and passes it to the
 * UI handler subscribed to the matching event. The event is invoked synchronously, and the same
 * view data object is then returned as the request result, so its DialogOk and selection show
 * whatever the handlers set on it. A SIM detection dialog that is confirmed with a selected
 * segment saves that segment. The restart variant raises RestartRequest after a confirmed segment
 * change.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.LogEngine;

namespace Galrotro.BusinessLogic
{
    class AccountAndMarketSegmentRequester : IAccountAndMarketSegmentRequester
    {
        private readonly Logger logger;
        private readonly IOpcoData opcoData;
        private readonly IMobileCore mobileCore;

        internal AccountAndMarketSegmentRequester(IOpcoData opcoData, IMobileCore mobileCore)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Common);

            this.opcoData = opcoData;
            this.mobileCore = mobileCore;
        }

        public event Action<IAccountAndMarketSegmentViewData> MarketSegmentDialogRequest;

        public event Action<IAccountAndMarketSegmentViewData> SimDetectionDialogRequest;

        public event Action RestartRequest;

        public string SelectedMarketSegmentName
        {
            // Builds a new view data object on each read, which also logs the caller. Returns the
            // selected segment's display name, or an empty string when no segment is selected or
            // its display name is empty.
            get
            {
                IAccountAndMarketSegmentViewData data = SupplyAccountAndMarketSegments();
                string result = string.Empty;
                if (data.SelectedMarketSegment!= null && !string.IsNullOrEmpty(data.SelectedMarketSegment.DisplayName))
                {
                    result = data.SelectedMarketSegment.DisplayName;
                }

                return result;
            }
        }

        public bool IsMarketSegmentChangeable
        {
            get
            {
                // True only when Platform.MarketSegments.Changeable accepts the current opco
                // profile, with false as its second argument, and that same profile has the WWAN
                // feature enabled. Both are read at call time.
                return Galrotro.Platform.MarketSegments.Changeable(Galrotro.DataAccessor.OpcoSettings.Profile, false) 
                    && Galrotro.DataAccessor.OpcoSettings.Profile.Features.WWAN;
            }
        }

        public IAccountAndMarketSegmentViewData SupplyAccountAndMarketSegments()
        {
            logger.Log(System.Diagnostics.TraceLevel.Info,"SupplyAccountAndMarketSegments called from {0}", StackHandler.GetCaller());
            
            return new AccountAndMarketSegmentViewData(opcoData, mobileCore, true);
        }

        public IAccountAndMarketSegmentRequestResult RequestMarketSegmentSelectionDialog(bool askMarketSegments)
        {
            // askMarketSegments goes straight into the view data. With no subscriber attached, the
            // data is returned untouched.
            IAccountAndMarketSegmentViewData data = new AccountAndMarketSegmentViewData(opcoData, mobileCore, askMarketSegments);

            using (var tracer = new Tracer())
            {
                InvokeMarketSegmentDialogRequest(data);
            }

            return data;
        }

        public void RequestMarketSegmentSelectionDialogWithRestart()
        {
            // Always asks with market segments enabled. A restart is requested only when the
            // dialog was confirmed and the segment actually changed, and nothing happens if no
            // restart handler is attached.
            IAccountAndMarketSegmentRequestResult result = RequestMarketSegmentSelectionDialog(true);
            if (result.DialogOk && result.IsMarketSegmentChanged)
            {
                // Copying the delegate to a local before the null check means a concurrent
                // unsubscribe cannot turn the invocation into a null call.
                Action restart = RestartRequest;
                if (restart != null)
                {
                    restart();

                }
            }
        }

        private void InvokeMarketSegmentDialogRequest(IAccountAndMarketSegmentViewData data)
        {
            Action<IAccountAndMarketSegmentViewData> action = MarketSegmentDialogRequest;
            if (action != null)
            {
                action(data);
            }
        }

        internal IAccountAndMarketSegmentRequestResult RequestSimSelectionDialog(bool askMarketSegments)
        {
            IAccountAndMarketSegmentViewData data = new AccountAndMarketSegmentViewData(opcoData, mobileCore, askMarketSegments);

            using (var tracer = new Tracer())
            {
                InvokeSimDetectionDialogRequest(data);

                // Unlike the market segment dialog, this path persists the choice itself, and only
                // when the dialog was confirmed. It saves by the segment's Name, not its
                // DisplayName.
                if(data.DialogOk && data.SelectedMarketSegment!=null)
                {
                    data.SaveMarketSegment(data.SelectedMarketSegment.Name);
                }

            }

            return data;
        }

        private void InvokeSimDetectionDialogRequest(IAccountAndMarketSegmentViewData data)
        {
            Action<IAccountAndMarketSegmentViewData> action = SimDetectionDialogRequest;
            if (action != null)
            {
                action(data);
            }
        }

    }
}
