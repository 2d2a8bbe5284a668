/*
 * Presents one SIM to SDK callers. Properties read from a replaceable Level0.Sim snapshot, and
 * request methods forward to the parent SdkHandling together with this instance. Outcomes come
 * back only through the events, which only the internal TriggerOn methods can raise. They raise
 * them through DelegateHandler, so subscribers run on other threads. Update swaps the snapshot
 * while callers keep the same object.
 */
namespace CommonObjects.Level1
{
    using System;
    using Galrotro.Jalnetia.Contracts;

    internal class JalnetiaSim : IJalnetiaSim
    {
        #region Private Fields

        /// <summary>
        /// The parent receives every request made through this object.
        /// </summary>
        private readonly SdkHandling parent;
        private CommonObjects.Level0.Sim sim;

        #endregion Private Fields

        #region Internal Constructors

        /// <summary>
        /// The parent is checked first. Update then rejects a null sim, so a constructed instance
        /// never holds a null snapshot.
        /// </summary>
        internal JalnetiaSim(SdkHandling parent, CommonObjects.Level0.Sim sim)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.parent = parent;

            Update(sim);
        }

        #endregion Internal Constructors

        #region Public Properties

        /// <summary>
        /// Each getter reads the snapshot current at call time. Two reads can therefore come from
        /// different snapshots if Update runs between them.
        /// </summary>
        public Galrotro.Jalnetia.Contracts.JalnetiaSimStatus Status
    {
        get { return sim.Status; }
    }
    public string HomeOpId
    {
        get { return sim.HomeOpId; }
    }
    public string IccId
    {
        get { return sim.IccId; }
    }
    public string Imsi
    {
        get { return sim.Imsi; }
    }
    public string Msisdn
    {
        get { return sim.Msisdn; }
    }
    public bool RequiresPin
    {
        get { return sim.RequiresPin; }
    }
    public int PinAttemptsRemaining
    {
        get { return sim.PinAttemptsRemaining; }
    }
    public int PukAttemptsRemaining
    {
        get { return sim.PukAttemptsRemaining; }
    }
        #endregion Public Properties

        #region Public Methods

        #region Public Methods for Requests

        /// <summary>
        /// Returns at once, with the state object forwarded as given. Any outcome is seen only
        /// through OnEnterPin, once TriggerOnEnterPin is called.
        /// </summary>
        public void EnterPin(string pin, object state)
        {
            parent.SimEnterPin(this, pin, state);
        }

        /// <summary>
        /// Both the PUK and the new PIN go to the parent in one request.
        /// </summary>
        public void EnterPuk(string puk, string pin, object state)
        {
            parent.SimEnterPuk(this, puk, pin, state);
        }

        public void SetIsPinRequested(string pin, bool request, object state)
        {
            parent.SimSetIsPinRequested(this, pin, request, state);
        }

        public void ChangePin(string oldPin, string newPin, object state)
        {
            parent.SimChangePin(this, oldPin, newPin, state);
        }

        #endregion Public Methods for Requests

        #endregion Public Methods

        #region Public Events

        #region Public Events for Async Requests

        /// <summary>
        /// The attempt-count events carry only a number, while the request events below carry an
        /// IJalnetiaRequestResult.
        /// </summary>
        public event Action<int> OnPinAttemptsRemaining;
        public event Action<int> OnPukAttemptsRemaining;
        public event Action<IJalnetiaRequestResult> OnIsPinRequestedChange;
        public event Action<IJalnetiaRequestResult> OnChangePin;
        public event Action<IJalnetiaRequestResult> OnEnterPin;
        public event Action<IJalnetiaRequestResult> OnEnterPuk;

        #endregion Public Events for Async Requests

        public event Action<JalnetiaSimStatus> OnStatus;

        #endregion Public Events

        #region Internal Methods

        /// <summary>
        /// Replaces the snapshot in place so callers keep the same JalnetiaSim instance; the null guard
        /// keeps every property read from failing.
        /// </summary>
        internal void Update(CommonObjects.Level0.Sim sim)
        {
            if (sim == null)
            {
                throw new ArgumentNullException("sim");
            }

            this.sim = sim;
        }

        #region Internal Methods for triggering events

        /// <summary>
        /// Reading the event field passes the current subscriber list. With no subscribers it is
        /// null, and DelegateHandler returns without queuing anything.
        /// </summary>
        internal void TriggerOnChangePin(IJalnetiaRequestResult result)
        {
            DelegateHandler.AsyncInvoke(OnChangePin, result);
        }

        internal void TriggerOnEnterPin(IJalnetiaRequestResult result)
        {
            DelegateHandler.AsyncInvoke(OnEnterPin, result);
        }

        internal void TriggerOnEnterPuk(IJalnetiaRequestResult result)
        {
            DelegateHandler.AsyncInvoke(OnEnterPuk, result);
        }

        internal void TriggerOnIsPinRequestedChange(IJalnetiaRequestResult result)
        {
            DelegateHandler.AsyncInvoke(OnIsPinRequestedChange, result);
        }

        /// <summary>
        /// The int is boxed into the argument array, and each subscriber gets it on its own
        /// asynchronous call.
        /// </summary>
        internal void TriggerOnPinAttemptsRemaining(int pinAttempts)
        {
            DelegateHandler.AsyncInvoke(OnPinAttemptsRemaining, pinAttempts);
        }

        internal void TriggerOnPukAttemptsRemaining(int pukAttempts)
        {
            DelegateHandler.AsyncInvoke(OnPukAttemptsRemaining, pukAttempts);
        }

        internal void TriggerOnStatus(JalnetiaSimStatus status)
        {
            DelegateHandler.AsyncInvoke(OnStatus, status);
        }

        #endregion Internal Methods for triggering events

        #endregion Internal Methods
    }
}
