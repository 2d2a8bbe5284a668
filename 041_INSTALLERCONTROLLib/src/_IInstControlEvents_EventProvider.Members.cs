namespace INSTALLERCONTROLLib
{
    using System;
    using System.Runtime.InteropServices;

    internal sealed partial class _IInstControlEvents_EventProvider
    {
        /// <summary>
        /// The event of _IInstControlEvents_Event, routed to add_InstallProgress and
        /// remove_InstallProgress, which connect and disconnect one sink per handler.
        /// </summary>
        event _IInstControlEvents_InstallProgressEventHandler _IInstControlEvents_Event.InstallProgress
        {
            add { this.add_InstallProgress(value); }
            remove { this.remove_InstallProgress(value); }
        }

        /// <summary>
        /// Disconnects every sink still advised and releases the connection point; run by Dispose
        /// and by the finalizer. A failing COM call is ignored, as the provider is going away.
        /// </summary>
        private void ReleaseConnectionPoint()
        {
            lock (this)
            {
                try
                {
                    if (this.m_ConnectionPoint != null)
                    {
                        int count = this.m_aEventSinkHelpers.Count;
                        for (int i = 0; i < count; i++)
                        {
                            _IInstControlEvents_SinkHelper helper = (_IInstControlEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        }
                        Marshal.ReleaseComObject(this.m_ConnectionPoint);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        ~_IInstControlEvents_EventProvider()
        {
            this.ReleaseConnectionPoint();
        }
    }
}
