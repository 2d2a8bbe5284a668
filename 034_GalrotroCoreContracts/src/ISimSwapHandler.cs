/*
 * Declares SIM swap handling: events for a restart after an operator or market segment change, for
 * a missing SIM and for suspending or resuming polling, plus setup state flags.
 */
using Galrotro.Core.Contracts;
using System;

namespace Galrotro.Core.Contracts
{
    public interface ISimSwapHandler
    {
        event Action OpcoOrMarketSegmentChangedRestart;

        event Action NoGalrotroSim;

        event Action SuspendMIIPolling;

        event Action ResumeMIIPolling;

        bool IsSetupCanceled { get; }

        /// <summary>
        /// IsMarketSegmentChanged and OpcoIsManualSelected are write-only, so this interface cannot
        /// read them back.
        /// </summary>
        bool IsMarketSegmentChanged { set; }

        bool OpcoIsManualSelected { set; }

        bool OpcoIsAutoSelected { get; }

        bool IsFirstRunDone { get; }

        bool IsWaitingForUserInput { get; }
    }
} // Galrotro.Core.Contracts
