using System;

namespace QUALALIA.ConnectionServices
{
    //=========================================================================
    /// <summary>
    /// Base class for Connection Services Event Arguments
    /// It adds an optimized, integer tick count to each event.
    /// </summary>
    public class CsEventArgs : EventArgs
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// Create a an event argument with a tick count
        /// </summary>
        internal CsEventArgs() { tickCount = Galrotro.Data.Utilities.TickCount; }
        //---------------------------------------------------------------------
        /// <summary>
        /// Create a an event argument with a given tick count
        /// </summary>
        /// <param name="tick">The initial tick count for the event</param>
        internal CsEventArgs(long tick) { tickCount = tick; }
        //---------------------------------------------------------------------
        /// <summary>
        /// Read an an event argument's tick count
        /// </summary>
        internal long TickCount { get { return tickCount; } }
        //---------------------------------------------------------------------

        private long tickCount;
        //=====================================================================
    } // class CsEventArgs
    //=========================================================================
    /// <summary>
    /// Base class for At exit waiter method signature
    /// It adds a tick count and a counter of waiters for stragglers
    /// </summary>
    internal class AtExitEventArgs : CsEventArgs
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// Create an event argument for the given waiter
        /// </summary>
        internal AtExitEventArgs(EventHandler<EventArgs> waiter) {
            // The waiter is stored as given. A null handler is accepted, and later reads of Waiter
            // return null while still being counted.
            this.waiter = waiter;
            // The count starts at zero for each new argument, so the counts of separate at-exit
            // events are independent of each other.
            waitersCount = 0;
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// Read the waiter and count the read
        /// </summary>
        internal EventHandler<EventArgs> Waiter {
            get {
                    // Every read of Waiter counts, even one that only inspects the handler, so
                    // WaitersCount is the number of fetches rather than the number of waiters that
                    // finished. The increment is not atomic, so concurrent reads on different
                    // threads can lose counts.
                    waitersCount++;
                    return waiter;
            }
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// Read the number of times the waiter was read
        /// </summary>
        internal uint WaitersCount { get { return waitersCount; } }
        //---------------------------------------------------------------------

        private EventHandler<EventArgs> waiter;
        /// <summary>
        /// The count is a uint and starts at zero; past uint.MaxValue fetches it wraps back to zero
        /// without an exception unless the code runs in a checked context.
        /// </summary>
        private uint waitersCount;
        //=====================================================================
    } // class AtExitEventArgs
    //=========================================================================
    /// <summary>
    /// Defines the event notification for WWAN ConnectProhibited changes
    /// </summary>
    public class PermittedWwanOperationsChangedEventArgs : QUALALIA.ConnectionServices.CsEventArgs
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// Initial constructor
        /// </summary>
        /// <param name="connectProhibited"></param>
        internal PermittedWwanOperationsChangedEventArgs(bool connectProhibited) {
            // The flag is captured once when the event is created and has no setter, so a handler
            // sees the prohibition state as it was when the event was raised, not any later
            // change.
            this.connectProhibited = connectProhibited;
        }
        //---------------------------------------------------------------------
        /// <summary>
        /// The current value of the state of ConnectProhibited
        /// </summary>
        public bool ConnectProhibited { get { return connectProhibited; } }
        //---------------------------------------------------------------------
        private bool connectProhibited;
        //=====================================================================
    } // class PermittedWwanOperationsChangedEventArgs
    //=========================================================================
    /// <summary>
    /// Define the OpCode event notifier.
    /// </summary>
    public class M3OpCodeEventArgs : QUALALIA.ConnectionServices.CsEventArgs
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// Constructor for OpCode EventArgs
        /// </summary>
        /// <param name="opcode"></param>
        public M3OpCodeEventArgs(Galrotro.Data.OpCode opcode) {
            // The opcode is stored as passed and never replaced, so every subscriber to the same
            // event reads the same observed value.
            opc = opcode;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Return the OpCode that was observed
        /// </summary>
        public Galrotro.Data.OpCode Opc { get { return opc; } }
        //---------------------------------------------------------------------
        private Galrotro.Data.OpCode opc;
        //=====================================================================
    } // class M3OpCodeEventArgs

    //=========================================================================
    /// <summary>
    /// Define the WanCon event notifier.
    /// </summary>
    public class M3WanConStateEventArgs : QUALALIA.ConnectionServices.CsEventArgs
    {
        //---------------------------------------------------------------------
        /// <summary>
        /// Constructor for WanConState EventArgs
        /// </summary>
        /// <param name="wanConState"></param>
        public M3WanConStateEventArgs(Galrotro.Data.State wanConState) {
            // The state is stored once and is read-only afterwards. Handlers that need the current
            // state must query it themselves rather than rely on this argument.
            wcs = wanConState;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Return the WanConState that was observed
        /// </summary>
        public Galrotro.Data.State Wcs { get { return wcs; } }
        //---------------------------------------------------------------------
        private Galrotro.Data.State wcs;
        //=====================================================================
    } // class M3WanConStateEventArgs
    //=========================================================================
} // namespace QUALALIA.ConnectionServices
