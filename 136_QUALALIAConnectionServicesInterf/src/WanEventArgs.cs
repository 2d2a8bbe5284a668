using System;

namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    /// <summary>
    /// Base of the device event arguments: the event code and the tick count at which the
    /// arguments were made. The tick comes from the static TickCountProvider; with none set it is 0.
    /// </summary>
    public class WanEventArgs : EventArgs
    {
        /// <summary>
        /// Tick source for all event arguments made from now on.
        /// </summary>
        public static WanEventTickCount TickCountProvider { set { tickCountProvider = value; } }

        public long TickCount { get { return tickCount; } }

        public MWanEvent WanEvent { get { return wanEvent; } }

        public WanEventArgs(MWanEvent ev)
        {
            wanEvent = ev;
            tickCount = tickCountProvider == null ? 0 : tickCountProvider();
        }

        private readonly long tickCount;

        private readonly MWanEvent wanEvent;

        private static WanEventTickCount tickCountProvider;
    }
}
