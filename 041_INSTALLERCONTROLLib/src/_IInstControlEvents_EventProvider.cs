/*
 * Bridges a COM connection point to .NET handlers for install progress notifications. The
 * connection point is looked up lazily when a handler is added and none is held. Each added
 * handler gets its own sink helper, advised separately, so the COM source holds one cookie per
 * handler. Removing the last handler unadvises it, releases the connection point and clears the
 * list, so a later add repeats the lookup.
 */
namespace INSTALLERCONTROLLib
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    internal sealed partial class _IInstControlEvents_EventProvider : _IInstControlEvents_Event, IDisposable
    {
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Null until the first add and again after the last remove; holds one sink helper per
        /// advised handler.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        private void Init()
        {
            IConnectionPoint point;
            // Interface identifier of the outgoing event interface requested from the container.
            Guid guid = new Guid(new byte[] { 14, 0xf5, 0x26, 0xba, 0x49, 0xcc, 0x18, 0x49, 0x88, 11, 0x11, 0x56, 0xa8, 0x80, 0x79, 0xc5 });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref guid, out point);
            this.m_ConnectionPoint = point;
            this.m_aEventSinkHelpers = new ArrayList();
        }

        public void add_InstallProgress(_IInstControlEvents_InstallProgressEventHandler handler)
        {
            lock (this)
            {
                int num;
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _IInstControlEvents_SinkHelper helper = new _IInstControlEvents_SinkHelper();
                // Advise returns the cookie for this subscription; keeping it on the helper lets
                // remove unadvise exactly this one.
                this.m_ConnectionPoint.Advise(helper, out num);
                helper.m_dwCookie = num;
                helper.m_InstallProgressDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
        }

        public void remove_InstallProgress(_IInstControlEvents_InstallProgressEventHandler handler)
        {
            lock (this)
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    IEnumerator enumerator = this.m_aEventSinkHelpers.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        _IInstControlEvents_SinkHelper current = (_IInstControlEvents_SinkHelper) enumerator.Current;
                        // Only the first helper whose delegate equals the handler is removed, so a
                        // handler added twice needs two removes.
                        if ((current.m_InstallProgressDelegate != null) && current.m_InstallProgressDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.Remove(current);
                            this.m_ConnectionPoint.Unadvise(current.m_dwCookie);
                            if (this.m_aEventSinkHelpers.Count == 0)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The argument must implement IConnectionPointContainer, or the cast throws
        /// InvalidCastException.
        /// </summary>
        public _IInstControlEvents_EventProvider(object pointContainer)
        {
            this.m_ConnectionPointContainer = (IConnectionPointContainer) pointContainer;
        }

        public void Dispose()
        {
            this.ReleaseConnectionPoint();
            // Tells the runtime not to finalize this object, since cleanup already ran.
            GC.SuppressFinalize(this);
        }
    }
}
