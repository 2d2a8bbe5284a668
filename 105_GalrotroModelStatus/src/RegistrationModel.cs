/*
 * Drives user profile registration: it reports whether registration is still needed, waits for a
 * connection, records the registration state and dates in the core layer, then opens the
 * configured registration link. BeginRegistration asks the connection check to ensure connectivity
 * and reacts to ConnectionEstablished once. The handler updates the state and then starts a
 * process with the link as its file name.
 */
using System;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.LogEngine;
using TraceLevel = System.Diagnostics.TraceLevel;

namespace Galrotro.Model.Status
{
    internal sealed class RegistrationModel : IRegistrationModel
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Back);

        private readonly IConnectionRequiredCheckModel connectionRequiredCheck;
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        public RegistrationModel(
            IConnectionRequiredCheckModel connectionRequiredCheck, 
            ICoreInstanceProvider coreInstanceProvider)
        {
            this.connectionRequiredCheck = connectionRequiredCheck;
            coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
        }

        public bool RegistrationRequired
        {
            get
            {
                // True only when registration is enabled in the profile and the user is not yet
                // Registered, so a Registering state still counts as needing registration.
                return coreGuiSeparation.OpcoProfileRegistrationEnabled 
                    && (coreGuiSeparation.UserProfileRegistrationState != L0RegistrationState.Registered);
            }
        }

        private bool FeedbackRequired
        {
            get
            {
                return coreGuiSeparation.OpcoProfileRegistrationFeedback;
            }
            
        }

        public string RegistrationPage
        {
            get { return coreGuiSeparation.GuiElementsRegistrationPage; }
        }

        public void BeginRegistration()
        {
            // Removing before adding keeps a single subscription when BeginRegistration is called
            // repeatedly, so the handler runs only once per established connection.
            connectionRequiredCheck.ConnectionEstablished -= BeginRegistrationWhenConnected;
            connectionRequiredCheck.ConnectionEstablished += BeginRegistrationWhenConnected;
            connectionRequiredCheck.EnsureConnectionAvailable();
        }

        private void BeginRegistrationWhenConnected()
        {
            // The handler unsubscribes itself first, so later connection events do not register
            // again.
            connectionRequiredCheck.ConnectionEstablished -= BeginRegistrationWhenConnected;
            if (FeedbackRequired)
            {
                // When feedback is required, the state becomes Registering and only the submission
                // date is set. Without feedback, the user counts as Registered at once and both
                // dates get the same time.
                coreGuiSeparation.UserProfileRegistrationState = L0RegistrationState.Registering;
                coreGuiSeparation.UserProfileRegistrationSubmissionDate = DateTime.Now;
            }
            else
            {
                coreGuiSeparation.UserProfileRegistrationState = L0RegistrationState.Registered;
                coreGuiSeparation.UserProfileRegistrationRegistrationDate = coreGuiSeparation.UserProfileRegistrationSubmissionDate = DateTime.Now;
            }

            OpenRegistrationPage();
        }

        private void OpenRegistrationPage()
        {
            string registrationPageLink = coreGuiSeparation.OpcoProfileRegistrationRegistrationLink;

            if (string.IsNullOrEmpty(registrationPageLink))
            {
                logger.Log(TraceLevel.Warning, "No registration link configured!");
                return;
            }

            var process = new Process { StartInfo = { FileName = registrationPageLink } };
            process.Start();
            process.Dispose();
        }
    }
}
