/*
 * Subscribes one Mobile Broadband event handler object to a fixed set of twelve MbnApi event
 * interfaces through COM connection points, and unsubscribes it again. OnInit walks a GUID list
 * through RegisterEvents and RegisterEvent, which pick one of three connection point containers by
 * interface id and call Advise through DoAdvise. The cookies that come back are stored in
 * per-interface fields. OnDeinit rebuilds the same list with those cookies and sends each pair
 * through DeregisterEvents and DeregisterEvent to Unadvise. The attached flag lets Attach and
 * Detach skip repeated calls, while the cached connection point fields survive between cycles.
 */
using MbnApi;
using System;
namespace MbnHelper
{
    /// <summary>
    /// Owns the advise cookies and cached connection points for a single handler; construction
    /// already subscribes, so an instance is attached from the start.
    /// </summary>
    internal class MbbEventAttachDetach : IDisposable
    {
        private const string NullString = "[NULL]";

        /// <summary>
        /// Set true at the end of OnInit and false at the end of OnDeinit. It is set even when
        /// individual registrations failed, because RegisterEvent logs failures instead of
        /// throwing.
        /// </summary>
        private bool attached = false;

        /// <summary>
        /// The same sink object is passed to Advise for every interface id, both in OnInit and on
        /// re-attach.
        /// </summary>
        private MbbEventHandler eventHandler;

        /// <summary>
        /// Eleven of the recognised ids are looked up on the interface manager container, two on
        /// the connection manager container and two on the connection profile manager container.
        /// </summary>
        private IConnectionPointContainer m_InterfaceManagerCPC;
        private IConnectionPointContainer m_ConnectionManagerCPC;
        private IConnectionPointContainer m_ConnectionProfileManagerCPC;

        /// <summary>
        /// One cookie per id in OnInit's list. Each value is 0 when registration of that id failed
        /// or was never attempted, and OnDeinit does not clear them.
        /// </summary>
        private uint cookie_intf;
        private uint cookie_intfM;
        private uint cookie_reg;
        private uint cookie_pin;
        private uint cookie_pinM;
        private uint cookie_radio;
        private uint cookie_conn;
        private uint cookie_connM;
        private uint cookie_connProfM;
        private uint cookie_sign;
        private uint cookie_vendor;
        private uint cookie_sms;

        /// <summary>
        /// Filled lazily by DoAdvise the first time each id is advised and never reset, so a later
        /// re-attach reuses the same connection point. Ids absent from OnInit's list, such as
        /// service activation, connection context and connection profile, stay null unless
        /// RegisterEvent is called with them directly.
        /// </summary>
        private IConnectionPoint interfaceManagerCP = null;
        private IConnectionPoint interfaceCP = null;
        private IConnectionPoint pinCP = null;
        private IConnectionPoint radioCP = null;
        private IConnectionPoint vendorSpecificCP = null;
        private IConnectionPoint registrationCP = null;
        private IConnectionPoint serviceActivationCP = null;
        private IConnectionPoint pinManagerCP = null;
        private IConnectionPoint signalCP = null;
        private IConnectionPoint smsCP = null;
        private IConnectionPoint connectionContextCP = null;
        private IConnectionPoint connectionManagerCP = null;
        private IConnectionPoint connectionCP = null;
        private IConnectionPoint profileManagerCP = null;
        private IConnectionPoint profileCP = null;

        /// <summary>
        /// Stores the three containers and the handler before subscribing, because OnInit reads
        /// those fields. The containers are not null-checked here, so a missing container only
        /// shows up as a logged error when it is first used.
        /// </summary>
        public MbbEventAttachDetach(IConnectionPointContainer interfaceManagerCpc, 
                                    IConnectionPointContainer connectionManagerCpc, 
                                    IConnectionPointContainer connectionProfileManagerCpc, 
                                    MbbEventHandler eventHandler)
        {
            this.attached = false;
            this.m_InterfaceManagerCPC = interfaceManagerCpc;
            this.m_ConnectionManagerCPC = connectionManagerCpc;
            this.m_ConnectionProfileManagerCPC = connectionProfileManagerCpc;
            this.eventHandler = eventHandler;
            OnInit();
        }

        /// <summary>
        /// Re-subscribes after a Detach. Calling it while already attached only logs, which avoids
        /// a second set of Advise calls whose cookies would overwrite the first and leave them
        /// impossible to unadvise.
        /// </summary>
        internal void Attach()
        {
            if (!this.attached)
                OnInit();
            else
            {
                MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Info, "Attach:attached== T, return");
            }
        }

        /// <summary>
        /// Mirrors Attach: it unadvises only when attached, so a second Detach logs instead of
        /// passing stale cookies to Unadvise.
        /// </summary>
        internal void Detach()
        {
            if (this.attached)
                OnDeinit();
            else
            {
                MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Info, "Detach:attached== F, return");
            }
          
        }

        /// <summary>
        /// Calls OnDeinit without checking attached. After a Detach, the stored cookies are
        /// therefore sent to Unadvise again, and any resulting errors are caught and logged inside
        /// DeregisterEvent.
        /// </summary>
        public void Dispose()
        {
            OnDeinit();
        }
        
        /// <summary>
        /// Builds the id list, advises every id, and then copies the returned cookies into the
        /// named fields by position.
        /// </summary>
        private void OnInit()
        {
            // The order of this list is a contract with OnDeinit, which must list the same ids in
            // the same order. Reordering one without the other would unadvise with cookies
            // belonging to a different interface.
            Guid[] guidArr = new Guid[] {
                       typeof(IMbnInterfaceEvents).GUID,
                       typeof(IMbnInterfaceManagerEvents).GUID,
                       typeof(IMbnRegistrationEvents).GUID,
                       typeof(IMbnPinEvents).GUID,
                       typeof(IMbnRadioEvents).GUID,
                       typeof(IMbnConnectionEvents).GUID,
                       typeof(IMbnConnectionManagerEvents).GUID,
                       typeof(IMbnSignalEvents).GUID,
                       typeof(IMbnSmsEvents).GUID,
                       typeof(IMbnConnectionProfileManagerEvents).GUID,
                       typeof(IMbnPinManagerEvents).GUID,
                       typeof(IMbnVendorSpecificEvents).GUID
                   };
            uint[] cookieArr = new uint[guidArr.Length];

            // Each array element is advised separately, so one failing id leaves its slot at 0
            // while the others still get subscribed.
            RegisterEvents(this.eventHandler, ref guidArr, ref cookieArr);

            // The index-to-field mapping follows the GUID order, not the field declaration order.
            // For example, index 7 is the signal id, so cookieArr[7] goes to cookie_sign, and
            // index 10 is the pin manager id, so it goes to cookie_pinM.
            this.cookie_intf = cookieArr[0];
            this.cookie_intfM = cookieArr[1];
            this.cookie_reg = cookieArr[2];
            this.cookie_pin = cookieArr[3];
            this.cookie_radio = cookieArr[4];
            this.cookie_conn = cookieArr[5];
            this.cookie_connM = cookieArr[6];
            this.cookie_sign = cookieArr[7];
            this.cookie_sms = cookieArr[8];
            this.cookie_connProfM = cookieArr[9];
            this.cookie_pinM = cookieArr[10];
            this.cookie_vendor = cookieArr[11];

            // Set after registration regardless of individual outcomes, so Detach will later
            // attempt to unadvise all twelve ids.
            this.attached = true;
        }

        /// <summary>
        /// Public, so it can be called directly and bypass the attached check that Detach makes.
        /// </summary>
        public  void OnDeinit()
        {
            MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Info, "OnDeinit start");
            Guid[] guidArr = new Guid[] {
                       typeof(IMbnInterfaceEvents).GUID,
                       typeof(IMbnInterfaceManagerEvents).GUID,
                       typeof(IMbnRegistrationEvents).GUID,
                       typeof(IMbnPinEvents).GUID,
                       typeof(IMbnRadioEvents).GUID,
                       typeof(IMbnConnectionEvents).GUID,
                       typeof(IMbnConnectionManagerEvents).GUID,
                       typeof(IMbnSignalEvents).GUID,
                       typeof(IMbnSmsEvents).GUID,
                       typeof(IMbnConnectionProfileManagerEvents).GUID,
                       typeof(IMbnPinManagerEvents).GUID,
                       typeof(IMbnVendorSpecificEvents).GUID
                   };
            uint[] cookieArr = new uint[guidArr.Length];

            // Rebuilds the positional pairing that OnInit produced. Slot n must hold the cookie
            // for guidArr[n]; for example, slot 2 holds cookie_reg for the registration events id.
            cookieArr[0] = cookie_intf;
            cookieArr[1] = cookie_intfM;
            cookieArr[2] = cookie_reg;
            cookieArr[3] = cookie_pin;
            cookieArr[4] = cookie_radio;
            cookieArr[5] = cookie_conn;
            cookieArr[6] = cookie_connM;
            cookieArr[7] = cookie_sign;
            cookieArr[8] = cookie_sms;
            cookieArr[9] = cookie_connProfM;
            cookieArr[10] = cookie_pinM;
            cookieArr[11] = cookie_vendor; 

            // Each pair is unadvised separately, and failures are only logged, so attached is
            // cleared even if some Unadvise calls failed.
            DeregisterEvents(ref guidArr, ref cookieArr);

            this.attached = false;
            MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Info, "OnDeinit stop");
        }

        /// <summary>
        /// Routes one interface id to the container that serves it and to the cache field for that
        /// id, then advises iUnk there.
        /// </summary>
        public void RegisterEvent(object iUnk, Guid guid, out uint cookie)
        {
            Guid iid = guid;
            // If the id matches no branch, or if DoAdvise throws before writing, the caller sees
            // this 0.
            cookie = 0;
            try
            {
                // The outer test picks the container and the inner chain picks the cache field. An
                // id outside all three groups falls through silently, with no advise and no log
                // entry.
                if (iid == typeof(IMbnInterfaceManagerEvents).GUID ||
                    iid == typeof(IMbnInterfaceEvents).GUID ||
                    iid == typeof(IMbnPinEvents).GUID ||
                    iid == typeof(IMbnRadioEvents).GUID ||
                    iid == typeof(IMbnVendorSpecificEvents).GUID ||
                    iid == typeof(IMbnRegistrationEvents).GUID ||
                    iid == typeof(IMbnServiceActivationEvents).GUID ||
                    iid == typeof(IMbnPinManagerEvents).GUID ||
                    iid == typeof(IMbnSignalEvents).GUID ||
                    iid == typeof(IMbnSmsEvents).GUID ||
                    iid == typeof(IMbnConnectionContextEvents).GUID)
                    {
                        if (iid == typeof(IMbnInterfaceManagerEvents).GUID)
                        {
                            DoAdvise(m_InterfaceManagerCPC, ref interfaceManagerCP, iUnk, ref iid, out cookie);
                        }
                        else if (iid == typeof(IMbnInterfaceEvents).GUID)
                        {
                            DoAdvise(m_InterfaceManagerCPC, ref interfaceCP, iUnk, ref iid, out cookie);
                        }
                        else if (iid == typeof(IMbnPinEvents).GUID)
                        {
                          
                            DoAdvise(m_InterfaceManagerCPC, ref pinCP, iUnk, ref iid, out cookie);
                            
                        }
                        else if (iid == typeof(IMbnRadioEvents).GUID)
                        {
                            DoAdvise(m_InterfaceManagerCPC, ref radioCP, iUnk, ref iid, out cookie);
                        }
                        else if (iid == typeof(IMbnVendorSpecificEvents).GUID)
                        {
                            DoAdvise(m_InterfaceManagerCPC, ref vendorSpecificCP, iUnk, ref iid, out cookie);
                        }
                        else if (iid == typeof(IMbnRegistrationEvents).GUID)
                        {
                            DoAdvise(m_InterfaceManagerCPC, ref registrationCP, iUnk, ref iid, out cookie);
                        }
                        else if (iid == typeof(IMbnServiceActivationEvents).GUID)
                        {
                            DoAdvise(m_InterfaceManagerCPC, ref serviceActivationCP, iUnk, ref iid, out cookie);
                        }
                        else if (iid == typeof(IMbnPinManagerEvents).GUID)
                        {
                            DoAdvise(m_InterfaceManagerCPC, ref pinManagerCP, iUnk, ref iid, out cookie);
                        }
                        else if (iid == typeof(IMbnSignalEvents).GUID)
                        {
                            DoAdvise(m_InterfaceManagerCPC, ref signalCP, iUnk, ref iid, out cookie);
                        }
                        else if (iid == typeof(IMbnSmsEvents).GUID)
                        {
                            DoAdvise(m_InterfaceManagerCPC, ref smsCP, iUnk, ref iid, out cookie);
                        }
                        else if (iid == typeof(IMbnConnectionContextEvents).GUID)
                        {
                            DoAdvise(m_InterfaceManagerCPC, ref connectionContextCP, iUnk, ref iid, out cookie);
                        }
                    // This message is logged after any id in the interface manager group, even
                    // though one connection point is cached per id.
                    MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Info, "Saved InterfaceManager CP");
                }
                else if (iid == typeof(IMbnConnectionManagerEvents).GUID || iid == typeof(IMbnConnectionEvents).GUID)
                {
                    // Only these two ids are served by the connection manager container.
                    if (iid == typeof(IMbnConnectionManagerEvents).GUID)
                    {
                        DoAdvise(m_ConnectionManagerCPC, ref connectionManagerCP, iUnk, ref iid, out cookie);
                    }
                    else if (iid == typeof(IMbnConnectionEvents).GUID)
                    {
                        DoAdvise(m_ConnectionManagerCPC, ref connectionCP, iUnk, ref iid, out cookie);
                    }
                    MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Info, "Saved ConnectionManager CP");
                }
                else if (iid == typeof(IMbnConnectionProfileManagerEvents).GUID || iid == typeof(IMbnConnectionProfileEvents).GUID)
                {
                    if (iid == typeof(IMbnConnectionProfileManagerEvents).GUID)
                    {
                        DoAdvise(m_ConnectionProfileManagerCPC, ref profileManagerCP, iUnk, ref iid, out cookie);
                    }
                    else if (iid == typeof(IMbnConnectionProfileEvents).GUID)
                    {
                        DoAdvise(m_ConnectionProfileManagerCPC, ref profileCP, iUnk, ref iid, out cookie);
                    }
                    MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Info, "Saved ProfileManager CP");
                }
            }               
            catch (Exception e)
            {
                // The error is logged and swallowed, not rethrown, so RegisterEvents moves on to
                // the next id and Attach never sees the failure.
                MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Error, e.ToString());
               e.GetBaseException();
            }
        }

        /// <summary>
        /// Looks up the connection point only when the cache field is still null, then advises iUnk
        /// and returns a fresh cookie. For example, a second RegisterEvent for the pin id reuses
        /// pinCP and gets a new cookie rather than replacing the existing subscription.
        /// </summary>
        void DoAdvise(IConnectionPointContainer container, ref IConnectionPoint savedCP, object iUnk, ref Guid curGuid, out uint cookie)
        {
            // FindConnectionPoint and Advise failures surface as exceptions to RegisterEvent's
            // catch block.
            if (savedCP == null)
            {
                IConnectionPoint cp = null;
                container.FindConnectionPoint(ref curGuid, out cp);
                cp.Advise(iUnk, out cookie);
                // The cache is written only after Advise succeeds. If Advise throws, the field
                // stays null, and the next call repeats the lookup.
                savedCP = cp;
            }
            else
            {
                savedCP.Advise(iUnk, out cookie);
            }
        }

        /// <summary>
        /// Pairs guidArr[i] with cookieArr[i]. cookieArr must be at least as long as guidArr, or
        /// the indexing throws; OnInit sizes it from guidArr.Length.
        /// </summary>
        public void RegisterEvents(object iUnk, ref Guid[] guidArr, ref uint[] cookieArr)
        {
            MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Info, "Start RegisterEvents");
            // The post-increment in the out argument picks slot cnt first and then advances, so
            // the first id writes cookieArr[0].
            int cnt = 0;
            foreach (Guid elem in guidArr)
                RegisterEvent(iUnk, elem, out cookieArr[cnt++]);

            MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Info, "End RegisterEvents");
        }

        /// <summary>
        /// Uses the connection point cached at registration time for the id, so the cookie must
        /// come from advising that same id.
        /// </summary>
        public void DeregisterEvent(Guid guid, uint cookie)
        {
            IConnectionPoint curCp = null;
            Guid iid = guid;
            try
            {
                // The grouping mirrors RegisterEvent. An id that was never advised has a null
                // cache field, so its Unadvise throws and the handling below takes over.
                if (iid == typeof(IMbnInterfaceManagerEvents).GUID ||
                    iid == typeof(IMbnInterfaceEvents).GUID ||
                    iid == typeof(IMbnPinEvents).GUID ||
                    iid == typeof(IMbnRadioEvents).GUID ||
                    iid == typeof(IMbnVendorSpecificEvents).GUID ||
                    iid == typeof(IMbnRegistrationEvents).GUID ||
                    iid == typeof(IMbnServiceActivationEvents).GUID ||
                    iid == typeof(IMbnPinManagerEvents).GUID ||
                    iid == typeof(IMbnSignalEvents).GUID ||
                    iid == typeof(IMbnSmsEvents).GUID ||
                    iid == typeof(IMbnConnectionContextEvents).GUID)
                {

                    // Unlike registration, no lookup happens here. A null field throws straight
                    // into the catch block.
                    if (iid == typeof(IMbnInterfaceManagerEvents).GUID)
                    {
                        interfaceManagerCP.Unadvise(cookie);
                    }
                    else if (iid == typeof(IMbnInterfaceEvents).GUID)
                    {
                        interfaceCP.Unadvise(cookie);
                    }
                    else if (iid == typeof(IMbnPinEvents).GUID)
                    {
                        pinCP.Unadvise(cookie);
                    }
                    else if (iid == typeof(IMbnRadioEvents).GUID)
                    {
                        radioCP.Unadvise(cookie);
                    }
                    else if (iid == typeof(IMbnVendorSpecificEvents).GUID)
                    {
                        vendorSpecificCP.Unadvise(cookie);
                    }
                    else if (iid == typeof(IMbnRegistrationEvents).GUID)
                    {
                        registrationCP.Unadvise(cookie);
                    }
                    else if (iid == typeof(IMbnServiceActivationEvents).GUID)
                    {
                        serviceActivationCP.Unadvise(cookie);
                    }
                    else if (iid == typeof(IMbnPinManagerEvents).GUID)
                    {
                        pinManagerCP.Unadvise(cookie);
                    }
                    else if (iid == typeof(IMbnSignalEvents).GUID)
                    {
                        signalCP.Unadvise(cookie);
                    }
                    else if (iid == typeof(IMbnSmsEvents).GUID)
                    {
                        smsCP.Unadvise(cookie);
                    }
                    else if (iid == typeof(IMbnConnectionContextEvents).GUID)
                    {
                        connectionContextCP.Unadvise(cookie);
                    }
                    MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Info, "Unadvised InterfaceManager CP");
                }
                else if (iid == typeof(IMbnConnectionManagerEvents).GUID || iid == typeof(IMbnConnectionEvents).GUID)
                {
                    if (iid == typeof(IMbnConnectionManagerEvents).GUID)
                    {
                        connectionManagerCP.Unadvise(cookie);
                    }
                    else if (iid == typeof(IMbnConnectionEvents).GUID)
                    {
                        connectionCP.Unadvise(cookie);
                    }
                    MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Info, "Unadvised ConnectionManager CP");
                }
                else if (iid == typeof(IMbnConnectionProfileManagerEvents).GUID || iid == typeof(IMbnConnectionProfileEvents).GUID)
                {
                    if (iid == typeof(IMbnConnectionProfileManagerEvents).GUID)
                    {
                        profileManagerCP.Unadvise(cookie);
                    }
                    else if (iid == typeof(IMbnConnectionProfileEvents).GUID)
                    {
                        profileCP.Unadvise(cookie);
                    }
                    MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Info, "Unadvised ProfileManager CP");
                }
            }
            catch (Exception e)
            {
                // On any failure in the first attempt, the error is logged and the id is looked up
                // again, this time on the connection profile manager container, and unadvised
                // there.
                MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Error, e.ToString());
                e.GetBaseException();
                try
                {
                    // If this lookup or Unadvise throws, the inner catch logs and retries the same
                    // lookup and Unadvise once more.
                    m_ConnectionProfileManagerCPC.FindConnectionPoint(ref iid, out curCp);
                    curCp.Unadvise(cookie);
                }
                catch (Exception ex)
                {
                    MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Error, ex.ToString());
                    ex.GetBaseException();
                    try
                    {
                        // This is the last attempt. Its failure is only logged, so DeregisterEvent
                        // never throws to its caller.
                        m_ConnectionProfileManagerCPC.FindConnectionPoint(ref iid, out curCp);
                        curCp.Unadvise(cookie);
                    }
                    catch (Exception exep)
                    {
                        MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Error, exep.ToString());
                        exep.GetBaseException();
                    }
                }
            }
        }

        /// <summary>
        /// Unadvises each GUID with the cookie at the same index. Both arrays come from OnDeinit
        /// with equal length, and the order must match OnInit's.
        /// </summary>
        public void DeregisterEvents(ref Guid[] guidArr, ref uint[] cookieArr)
        {
            MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Info, "Start DeregisterEvents");
            // The same post-increment pairing as RegisterEvents: element n is unadvised with
            // cookieArr[n].
            int cnt = 0;

            foreach (Guid elem in guidArr)
                DeregisterEvent(elem, cookieArr[cnt++]);

            MbnHelperLogger.Log(System.Diagnostics.TraceLevel.Info, "Stop DegisterEvents");
        }
    }
}
