/*
 * Sends USSD commands for SDK callers. SendUssdCommand forwards the command text and state to the
 * parent SdkHandling with this instance. The response string and its request result come back
 * through OnSendUssdCommand, which TriggerOnSendUssdCommand raises asynchronously.
 */
namespace CommonObjects.Level1
{
    using System;
    using Galrotro.Jalnetia.Contracts;

    internal class JalnetiaUssdCommands : IJalnetiaUssdCommands
    {
        #region Private Fields

        private readonly SdkHandling parent;

        #endregion Private Fields

        #region Internal Constructors

        /// <summary>
        /// Holds no snapshot and has no Update method; the parent is its only state.
        /// </summary>
        internal JalnetiaUssdCommands(SdkHandling parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.parent = parent;
        }

        #endregion Internal Constructors

        #region Public Methods

        #region Public Methods for requests

        public void SendUssdCommand(string ussdCommand, object state)
        {
            parent.UssdCommandsSendUssdCommand(this, ussdCommand, state);
        }

        #endregion Public Methods for requests

        #endregion Public Methods

        #region Public Events

        #region Public Events for Requests

        public event JalnetiaActionWithResult<string> OnSendUssdCommand;

        #endregion Public Events for Requests

        #endregion Public Events

        #region Internal Methods

        #region Internal Methods for triggering events

        /// <summary>
        /// Subscribers get the response first and the result second. With no subscribers nothing is
        /// queued.
        /// </summary>
        internal void TriggerOnSendUssdCommand(string ussdResponse, IJalnetiaRequestResult result)
        {
            DelegateHandler.AsyncInvoke(OnSendUssdCommand, ussdResponse, result);
        }

        #endregion Internal Methods for triggering events

        #endregion Internal Methods
    }
}
