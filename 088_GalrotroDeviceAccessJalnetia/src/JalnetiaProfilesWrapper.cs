/*
 * Relays profile notifications from whichever IJalnetiaProfiles object is attached to the
 * listeners of two static events. Setting AttachedProfiles under a lock unhooks the internal
 * handlers from the previous object and hooks them onto the new one. Each internal handler logs
 * the incoming values and drops them if CallbackParameterChecker rejects them. Otherwise it passes
 * them on through DelegateHandlerProvider.SyncInvoke. Listener delegates live in private fields
 * behind custom event accessors, apart from the attached object, so subscriptions survive a change
 * of attached object.
 */
using System;
using System.Collections.Generic;
using Galrotro.Jalnetia.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Jalnetia
{
	// JALNETIA profiles support
	internal static class JalnetiaProfilesWrapper
	{
		private const string ObjectName = "Profiles";
		private const string ObjectIsMissing = "no JALNETIA profiles";
		private const string ListenersAreMissing = "no attached listeners";

        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.JalnetiaSdk, "JalnetiaSdkWrapper");

		#region Callbacks
		/// <summary>
		/// Combined delegate of all OnAvailable listeners; it is null until the first add and
		/// becomes null again once every listener is removed.
		/// </summary>
		private static Action<IList<IJalnetiaProfile>, long> OnAvailableCallback = null;

		internal static event Action<IList<IJalnetiaProfile>, long> OnAvailable
		{
			add
			{
				OnAvailableCallback += value;
			}
			remove
			{
				OnAvailableCallback -= value;
			}
		}

		private static Action<IJalnetiaProfile, long> OnCurrentCallback = null;

		internal static event Action<IJalnetiaProfile, long> OnCurrent
		{
			add
			{
				OnCurrentCallback += value;
			}
			remove
			{
				OnCurrentCallback -= value;
			}
		}
		#endregion

		#region Events
		private static IJalnetiaProfiles jalnetiaProfiles;
		private static readonly object jalnetiaProfilesLock = new Object();
		#endregion

		/// <summary>
		/// Reads and writes take jalnetiaProfilesLock, so a reader through this property waits
		/// while a swap is detaching and attaching handlers.
		/// </summary>
		internal static IJalnetiaProfiles AttachedProfiles
		{
			get
			{
				lock (jalnetiaProfilesLock)
				{
					return jalnetiaProfiles;
				}
			}
			set
			{
				lock (jalnetiaProfilesLock)
				{
					// Reassigning the already attached object returns early; otherwise each +=
					// below would register another copy and every notification would be forwarded
					// twice.
					if ((jalnetiaProfiles != null) && (value != null) && (jalnetiaProfiles == value))
					{
						return;
					}

					// detach old
					if (jalnetiaProfiles != null)
					{
						jalnetiaProfiles.OnAvailable -= OnAvailableIntern;
						jalnetiaProfiles.OnCurrent -= OnCurrentIntern;
						jalnetiaProfiles = null;
						logger.Log(System.Diagnostics.TraceLevel.Verbose, "Old {0} are detached", typeof(IJalnetiaProfiles).Name);
					}

					jalnetiaProfiles = value;

					// attach new
					if (jalnetiaProfiles == null)
					{
						return;
					}
					jalnetiaProfiles.OnAvailable += OnAvailableIntern;
					jalnetiaProfiles.OnCurrent += OnCurrentIntern;
					logger.Log(System.Diagnostics.TraceLevel.Verbose, "New {0} are attached", typeof(IJalnetiaProfiles).Name);
				}
			}
		}

		#region Intern callbacks
		private static void OnAvailableIntern(IList<IJalnetiaProfile> availableProfiles, long ticks)
		{
			try
			{
				// Values are logged before validation, so rejected notifications still appear in
				// the log.
				string valueToString = SdkConvert.ToString(availableProfiles);
				logger.Log(System.Diagnostics.TraceLevel.Info, "{0}.OnAvailableIntern: availableProfiles={1}; ticks={2}", ObjectName, valueToString, ticks);

				if
				(
					!CallbackParameterChecker.IsCorrectProfileList(availableProfiles) ||
					!CallbackParameterChecker.AreCorrectTicks(ticks)
				)
				{
					return;
				}
				if (OnAvailableCallback == null)
				{
					// Missing listeners only produce a warning; the forward below still runs.
					logger.Log(System.Diagnostics.TraceLevel.Warning, "{0}.OnAvailableIntern: {1}", ObjectName, ListenersAreMissing);
				}
				DelegateHandlerProvider.SyncInvoke(OnAvailableCallback, availableProfiles, ticks);
			}
			catch (Exception ex)
			{
				// Every exception from conversion, checks or listeners is logged and not rethrown,
				// so nothing escapes back into the profiles object raising the event.
				logger.Log(System.Diagnostics.TraceLevel.Error, ex);
			}
		}

		private static void OnCurrentIntern(IJalnetiaProfile profile, long ticks)
		{
			try
			{
				string valueToString = SdkConvert.ToString(profile);
				logger.Log(System.Diagnostics.TraceLevel.Info, "{0}.OnCurrentIntern: profile={1}; ticks={2}", ObjectName, valueToString, ticks);

				if (!CallbackParameterChecker.IsCorrectProfile("OnCurrentIntern", "IJalnetiaProfile", profile))
				{
					return;
				}
				if (OnCurrentCallback == null)
				{
					logger.Log(System.Diagnostics.TraceLevel.Warning, "{0}.OnCurrentIntern: {1}", ObjectName, ListenersAreMissing);
				}
				DelegateHandlerProvider.SyncInvoke(OnCurrentCallback, profile, ticks);
			}
			catch (Exception ex)
			{
				logger.Log(System.Diagnostics.TraceLevel.Error, ex);
			}
		}
		#endregion
	}
}
