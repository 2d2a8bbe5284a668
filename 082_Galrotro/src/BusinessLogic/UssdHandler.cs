namespace Galrotro.BusinessLogic
{
    using System;
    using Core.Contracts;
    using DataAccessor;
    using LogEngine;
    using Galrotro.Common;

    /// <summary>
    /// Keeps track of whether USSD is enabled.
    /// 
    /// This class is implemented as Singleton. A reference can be retrieved with the static
    /// member <see cref="UssdHandlerInstance"/>.
    /// </summary>
    internal sealed class UssdHandler : IUssdHandler 
    {
        /// <summary>
        /// Starts as true and changes only through the UssdEnabled setter.
        /// </summary>
        Boolean isEnabled;

        /// <summary>
        /// The logger for this class
        /// </summary>
        private readonly Logger logger;

        /// <summary>
        /// Event <see cref="UssdEnabledChanged" />
        /// </summary>
        event Action ussdEnabledChanged;

        private UssdHandler()
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Ussd);
            isEnabled = true;
        }        

        /// <summary>
        /// Gets the singleton instance of <see cref="UssdHandler"/>.
        /// </summary>
        public static UssdHandler UssdHandlerInstance
        {
            get
            {
                // The lock ensures only one instance is created when several threads call this at
                // the same time.
                lock (singletonLock)
                {
                    if (singleton == null)
                    {
                        singleton = new UssdHandler();
                    }

                    return singleton;
                }
            }
        }

        /// <summary>
        /// Triggered when <see cref="UssdEnabled"/> changes.
        /// </summary>
        public event Action UssdEnabledChanged
        {
            add { ussdEnabledChanged += value; }
            remove { ussdEnabledChanged -= value; }
        }

        public Boolean UssdEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                // Every request is logged, including ones that change nothing.
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "EnableUSSD:" + value.ToString());
                // Setting the current value again does not raise the event.
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                this.InvokeUssdEnabledChanged(EventArgs.Empty);
            }
        }

        private void InvokeUssdEnabledChanged(EventArgs e) 
        { 
            // The delegate is copied first, so a handler removed on another thread between the
            // check and the call does not cause a null call.
            Action handler = ussdEnabledChanged; 
            if (handler !=null) handler();
        }

        private static readonly Object singletonLock = new Object();
        private static UssdHandler singleton = null;        
    }
}
