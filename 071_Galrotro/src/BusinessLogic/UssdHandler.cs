/*
 * Keeps one process-wide USSD enabled flag inside a lazily created singleton. The flag starts out
 * true. Setting UssdEnabled logs every call and raises UssdEnabledChanged only when the stored
 * value actually changes.
 */
using System;

using LogEngine = Galrotro.LogEngine;

using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
	/// <summary>
	/// Handling of USSD messages.
	/// </summary>
	internal sealed class UssdHandler : IUssdHandler
	{
		static readonly object	singletonLock = new object();
		static UssdHandler		singleton = null;

		/// <summary>
		/// Gets the ussd handler instance.
		/// </summary>
		/// <value>The ussd handler instance.</value>
		public static UssdHandler UssdHandlerInstance
		{
			get
			{
				// The lock makes sure threads that first read the property at the same time still
				// share one instance.
				lock (singletonLock)
				{
					if (singleton == null)
						singleton = new UssdHandler();
					return singleton;
				}
			}
		}

		bool isEnabled;
		readonly LogEngine.Logger logger;

		UssdHandler()
		{
			logger = LogEngine.LoggerProvider.GetKnownLogger(LogEngine.KnownLoggerType.UserInterface);
			isEnabled = true;
		}

		public event MisaliaAction UssdEnabledChanged;

		public bool UssdEnabled
		{
			get { return isEnabled; }
			set
			{
				logger.Log(System.Diagnostics.TraceLevel.Verbose, "EnableUSSD:" + value.ToString());
				// Setting the current value again is still logged, but it returns here so
				// subscribers are not notified of a change that did not happen.
				if (isEnabled == value)
					return;
				isEnabled = value;
				InvokeUssdEnabledChanged(System.EventArgs.Empty);
			}
		}

		void InvokeUssdEnabledChanged(EventArgs e)
		{
			// The local copy keeps the null check and the call on the same delegate, even if the
			// last subscriber detaches in between.
			MisaliaAction localCopy = UssdEnabledChanged;
			if (localCopy != null)
				localCopy();
		}
	}
}
