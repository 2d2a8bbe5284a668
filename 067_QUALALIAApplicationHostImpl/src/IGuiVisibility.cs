/*
 * Defines the startup stages of the GUI as an enum, and an interface that raises a shutdown
 * request, reports the current stage, reacts to showoff and network changes, and moves between
 * stages.
 */
using System;

namespace QUALALIA.ApplicationHost.Impl
{
    internal enum MisaliaStartState
    {
        Init,
        InvisiblePart,
        OnRcvThread,
        VisiblePart,
        Exiting
    }

    internal interface IGuiVisibility
    {
        event Action MbVisRequestsShutdown;
        MisaliaStartState MBStartState { get; }

        // methods:

        void ProcessCurrentShowoffs(bool showoffAdded, bool showoffRemoved, bool showoffPresent);
        void OnFirstNetworkAvailable();

        bool DoNotStartDecision();
        /// <summary>
        /// Each ExitStartState method names one of the first three MisaliaStartState stages, and
        /// EnterStartStateExiting names the final one.
        /// </summary>
        void ExitStartStateInit();
        void ExitStartStateInvisible();
        void ExitStartStateRcvThread();
        void EnterStartStateExiting();
    }
}
