using System;
using Galrotro.Base.Contracts;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Externe "Alleinherrscher" von MisaliaVisibility
    /// </summary>
    public interface IMbVisibility
    {
// ReSharper disable InconsistentNaming
        MisaliaStartState MBStartState { get; }
// ReSharper restore InconsistentNaming

        /// <summary>
        /// Sammelvariable. Alle Dienste, die irgendetwas zum Visibility beitragen,
        /// d.h. Mitteilungen über say.Show/say.Hide schicken stellen Informationen hier ein.
        /// </summary>
        L2VisibilityInfo Showoffs { get; set; }

        /// <summary>
        /// Clears the collected Showoffs flags.
        /// </summary>
        void ResetShowoffs();

        /// <summary>
        /// Acts on the flags gathered in Showoffs.
        /// </summary>
        void ProcessCurrentShowoffs();

        void OnFirstNetworkAvailable();

        /// <summary>
        /// Decides whether startup should stop.
        /// </summary>
        bool DoNotStartDecision();

        /// <summary>
        /// The ExitStartState and EnterStartState methods move MBStartState through the
        /// MisaliaStartState steps.
        /// </summary>
        void ExitStartStateInit();

        void ExitStartStateInvisible();

        void ExitStartStateRcvThread();

        void EnterStartStateExiting();

        /// <summary>
        /// Raised when visibility handling wants the program to shut down.
        /// </summary>
        event EventHandler MbVisRequestsShutdown;
    }
}
