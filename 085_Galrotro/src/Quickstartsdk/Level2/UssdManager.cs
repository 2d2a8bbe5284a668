namespace Quickstartsdk.Level2
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using CommonObjects.Level0;
    using Level0;

    /// <summary>
    /// Ussd functionality wrapper on zero level sdk
    /// </summary>
    internal class UssdManager
    {
        /// <summary>
        /// The ussd object
        /// </summary>
        private static UssdManager singleton;

        /// <summary>
        /// Padlock object for preventing multiple access.
        /// </summary>
        private static readonly object singletonLock;

        /// <summary>
        /// Reference to the parent class
        /// </summary>
        private readonly RndisDeviceManager parent;

        /// <summary>
        /// Reference to the handling class used for outside signalling
        /// </summary>
        private readonly ISdkHandling tempHandler;

        /// <summary>
        /// The ussd command user wannts to execute
        /// </summary>
        private string currentUssdCommand;

        /// <summary>
        /// Initializes static members of the <see cref="UssdManager" /> class.
        /// </summary>
        static UssdManager()
        {
            singleton = null;
            singletonLock = new object();
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="UssdManager" /> class from being created. 
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="tempHandler">The temp handler.</param>
        private UssdManager(RndisDeviceManager parent, ISdkHandling tempHandler)
        {
            this.parent = parent;
            this.tempHandler = tempHandler;

            // The subscription is made once, in the private constructor; because GetObject always
            // hands back the same instance, the handler is never attached twice.
            this.tempHandler.UssdCommandsSendUssdCommandCalled += new CommonObjects.Level0.Action<string, object>(this.OnSendUssdCommandCalled);

            // Instance creation ends with the JalneTia object pointer cleared; AddJalnetiaObject has to be
            // called later before events are handled.
            this.RemoveJalnetiaObject();
        }

        /// <summary>
        /// Get the singleotn object
        /// </summary>
        /// <param name="parent">Parent object reference</param>
        /// <param name="tempHandler">JalneTia object reference</param>
        /// <returns>Ussd manager object</returns>
        internal static UssdManager GetObject(RndisDeviceManager parent, ISdkHandling tempHandler)
        {
            // Only the first call's parent and handler are kept; later calls with different
            // arguments still get the first instance.
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new UssdManager(parent, tempHandler);
                }

                return singleton;
            }
        }

        /// <summary>
        /// Set the JalneTia object to handle incoming events
        /// </summary>
        internal void AddJalnetiaObject()
        {
            this.tempHandler.UssdCommandsSetObject(true);
        }

        /// <summary>
        /// Clear the JalneTia object pointer
        /// </summary>
        internal void RemoveJalnetiaObject()
        {
            this.tempHandler.UssdCommandsSetObject(false);
        }

        /// <summary>
        /// Process a valid USSD reponse
        /// </summary>
        internal void ProcessUssdResponse()
        {
            // The response is read on a background thread, so the caller is not blocked while
            // GetUssdResponse gathers characters, and the thread does not keep the process alive.
            Thread t = new Thread(this.ProcessUssdResponseThread);
            t.IsBackground = true;
            t.Name = "ProcessUssdResponseThread";
            t.Start();
        }

        /// <summary>
        /// Process USSD response timeout
        /// </summary>
        internal void ProcessUssdTimeout()
        {
            Thread t = new Thread(this.ProcessUssdTimeoutThread);
            t.IsBackground = true;
            t.Name = "ProcessUssdTimeoutThread";
            t.Start();
        }

        /// <summary>
        /// Called when a new USSD command is to be sent
        /// </summary>
        /// <param name="ussdCommand">The ussd command</param>
        /// <param name="notUsed">Parameter not used</param>
        private void OnSendUssdCommandCalled(string ussdCommand, object notUsed)
        {
            // The command is kept so the response and timeout threads can report against it; a
            // second send overwrites it for any reply still pending.
            this.currentUssdCommand = ussdCommand;

            try
            {
                // A false result and a thrown exception both reach the caller as OtherError with
                // the original command.
                if (this.parent.DeviceHandler.SendUssd(this.currentUssdCommand))
                {
                    this.tempHandler.UssdCommandsTriggerOnSendUssdCommand(
                        this.currentUssdCommand,
                        null,
                        Galrotro.Jalnetia.Contracts.JalnetiaError.NoError);
                }
                else
                {
                    this.tempHandler.UssdCommandsTriggerOnSendUssdCommand(
                        this.currentUssdCommand,
                        null,
                        Galrotro.Jalnetia.Contracts.JalnetiaError.OtherError);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(TraceLevel.Error, ex.ToString());
                this.tempHandler.UssdCommandsTriggerOnSendUssdCommand(
                    this.currentUssdCommand,
                    null,
                    Galrotro.Jalnetia.Contracts.JalnetiaError.OtherError);
            }
        }

        /// <summary>
        /// Process USSD response messages in another context
        /// </summary>
        private void ProcessUssdResponseThread()
        {
            try
            {
                // Process the USSD response: gather all characters which come until we get the operator's message
                string ussdResponse = this.parent.DeviceHandler.GetUssdResponse();

                Logger.Log(TraceLevel.Info, "JalnetiaUssd.ProcessUssdResponseThread() USSD Response is " + ussdResponse);

                if (!string.IsNullOrEmpty(ussdResponse))
                {
                    // A reply that equals the sent command, ignoring case, is taken as an echo and
                    // not reported. This check throws if no command was sent yet, and the catch
                    // then reports OtherError.
                    if (!this.currentUssdCommand.ToLower().Equals(ussdResponse.ToLower()))
                    {
                        // Generate the string which is the same as the "Select" response.
                        string response = string.Format("0,\"{0}\",15", ussdResponse);

                        this.tempHandler.UssdCommandsTriggerOnSendUssdCommand(
                        response,
                        null, 
                        Galrotro.Jalnetia.Contracts.JalnetiaError.NoError);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(TraceLevel.Error, ex.ToString());
                this.tempHandler.UssdCommandsTriggerOnSendUssdCommand(
                    this.currentUssdCommand,
                    null, 
                    Galrotro.Jalnetia.Contracts.JalnetiaError.OtherError);
            }
        }

        /// <summary>
        /// Process USSD timeout messages in another context
        /// </summary>
        private void ProcessUssdTimeoutThread()
        {
            try
            {
                // Process the USSD response: report a session timeout to the call: quit the USSD session
                this.parent.DeviceHandler.ReleaseUssdSession();

                this.tempHandler.UssdCommandsTriggerOnSendUssdCommand(
                    this.currentUssdCommand,
                    null,
                    Galrotro.Jalnetia.Contracts.JalnetiaError.Timeout);

                Logger.Log(TraceLevel.Error, "JalnetiaUssd.ProcessUssdTimeoutThread(). USSD session timeout.");
            }
            catch (Exception ex)
            {
                Logger.Log(TraceLevel.Error, ex.ToString());
                this.tempHandler.UssdCommandsTriggerOnSendUssdCommand(
                    this.currentUssdCommand,
                   null,
                   Galrotro.Jalnetia.Contracts.JalnetiaError.OtherError);
            }
        }
    }
}
