/*
 * Relays network status callbacks from whichever IJalnetiaNetwork object is attached to this
 * assembly's own static events. The AttachedNetwork setter runs under jalnetiaNetworkLock. It
 * unhooks the four internal handlers from the previous object and hooks them to the new one, so at
 * most one SDK object feeds the events at a time. Each internal handler logs the raw value and
 * drops it if CallbackParameterChecker rejects it. It warns when nobody has subscribed, then
 * passes the value to DelegateHandlerProvider.SyncInvoke.
 */
using System;
using System.Diagnostics;

using Galrotro.LogEngine;

using Galrotro.Jalnetia.Contracts;

namespace Galrotro.DeviceAccess.Jalnetia
{
	static class JalnetiaNetworkWrapper
	{
		private const string ObjectName   = "Network";
		private const string ListenersAreMissing = "no attached listeners";

		/// <summary>
		/// Listeners are kept in private delegate fields rather than on the SDK object, so
		/// subscriptions made before any object is attached, or across a replacement, stay in
		/// place.
		/// </summary>
		internal static event Action<Galrotro.Jalnetia.Contracts.IJalnetiaNetRegistrationData> OnNetRegistrationDataChanged
		{
			// Subscription is not guarded by jalnetiaNetworkLock; only attaching and detaching the SDK
			// object is.
			add    { onNetRegistrationDataChanged += value;    }
			remove { onNetRegistrationDataChanged -= value; }
		}
		
		internal static event Action<Galrotro.Jalnetia.Contracts.JalnetiaRadioAccessTechnology> OnRadioAccessTechnologyChanged
		{
			add    { onRadioAccessTechnologyChanged += value;    }
			remove { onRadioAccessTechnologyChanged -= value; }
		}
		
		internal static event Action<bool> OnRoamingChanged
		{
			add    { onRoamingChanged += value;    }
			remove { onRoamingChanged -= value; }
		}
		
		internal static event Action<int> OnSignalStrength
		{
			add    { onSignalStrength += value;    }
			remove { onSignalStrength -= value; }
		}
		
		/// <summary>
		/// Getter and setter share jalnetiaNetworkLock, so a reader never sees the field halfway
		/// through a swap.
		/// </summary>
		internal static IJalnetiaNetwork AttachedNetwork
		{
			get
			{
				lock (jalnetiaNetworkLock)
				{
					return jalnetiaNetwork;
				}
			}
			
			set
			{
				lock (jalnetiaNetworkLock)
				{
					// Assigning the object that is already attached returns here, which skips a
					// pointless detach and reattach and the two log entries they would write.
					if ((jalnetiaNetwork != null) && (value != null) && (jalnetiaNetwork == value))
						return;
						
					// The old object is unhooked before the field changes, so it can no longer
					// call into these handlers once replaced; assigning null therefore only
					// detaches.
					if (jalnetiaNetwork != null)
					{
						jalnetiaNetwork.OnNetRegistrationDataChanged -= OnNetRegistrationDataChangedIntern;
						jalnetiaNetwork.OnRadioAccessTechnologyChanged -= OnRadioAccessTechnologyChangedIntern;
						jalnetiaNetwork.OnRoamingChanged               -= OnRoamingChangedIntern;
						jalnetiaNetwork.OnSignalStrength               -= OnSignalStrengthIntern;
						jalnetiaNetwork = null;
					
						logger.Log(TraceLevel.Verbose, "Old IJalnetiaNetwork is detached");
					}
			
					jalnetiaNetwork = value;
			
					// With null assigned nothing is hooked, and the public events stay silent
					// until another object is attached.
					if (jalnetiaNetwork == null)
						return;
					
					jalnetiaNetwork.OnNetRegistrationDataChanged += OnNetRegistrationDataChangedIntern;
					jalnetiaNetwork.OnRadioAccessTechnologyChanged += OnRadioAccessTechnologyChangedIntern;
					jalnetiaNetwork.OnRoamingChanged               += OnRoamingChangedIntern;
					jalnetiaNetwork.OnSignalStrength               += OnSignalStrengthIntern;

					logger.Log(TraceLevel.Verbose, "New IJalnetiaNetwork is attached");
                }
			}
		}
		
		/// <summary>
		/// All four internal handlers follow the same steps: log the raw value, validate it, warn
		/// if there are no listeners, then forward it.
		/// </summary>
		private static void OnNetRegistrationDataChangedIntern(IJalnetiaNetRegistrationData registrationData)
		{
			try
			{
				string regDataStr = SdkConvert.ToString(registrationData);
            
				logger.Log(TraceLevel.Info, "{0}.OnNetRegistrationDataChangedIntern: registrationData={1}", ObjectName, regDataStr);
				
				bool isCorrectParam = CallbackParameterChecker.IsCorrectNetRegistrationData(registrationData);
				
				// A value the checker rejects is dropped after being logged, so listeners never
				// receive it.
				if (!isCorrectParam) return;
				
				// The missing-listener case is only logged; the call to SyncInvoke below still
				// happens.
				if (onNetRegistrationDataChanged == null)
					logger.Log(TraceLevel.Warning, "{0}.OnNetRegistrationDataChangedIntern: {1}", ObjectName, ListenersAreMissing);
				
				DelegateHandlerProvider.SyncInvoke(onNetRegistrationDataChanged, registrationData);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
		}
		
		private static void OnRadioAccessTechnologyChangedIntern(JalnetiaRadioAccessTechnology rat)
        {
            try
			{
				logger.Log(TraceLevel.Info, "{0}.OnRadioAccessTechnologyChangedIntern: rat={1}", ObjectName, rat);
				
				bool isCorrectParam = CallbackParameterChecker.IsCorrectRat(rat);
				
				if (!isCorrectParam) return;
				
				if (onRadioAccessTechnologyChanged == null)
					logger.Log(TraceLevel.Warning, "{0}.OnRadioAccessTechnologyChangedIntern: {1}", ObjectName, ListenersAreMissing);
				
				DelegateHandlerProvider.SyncInvoke(onRadioAccessTechnologyChanged, rat);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
        }
		
		private static void OnRoamingChangedIntern(bool roaming)
        {
            try
			{
				logger.Log(TraceLevel.Info, "{0}.OnRoamingChangedIntern: roaming={1}", ObjectName, roaming.ToString());
            
				bool isCorrectParam = CallbackParameterChecker.IsCorrectRoaming(roaming);
				
				if (!isCorrectParam) return;
				
				if (onRoamingChanged == null)
					logger.Log(TraceLevel.Warning, "{0}.OnRoamingChangedIntern: {1}", ObjectName, ListenersAreMissing);
				
				DelegateHandlerProvider.SyncInvoke(onRoamingChanged, roaming);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
        }
		
		private static void OnSignalStrengthIntern(int strength)
        {
            try
			{
				logger.Log(TraceLevel.Info, "{0}.OnSignalStrengthIntern: strength={1}", ObjectName, strength.ToString());
            
				bool isCorrectParam = CallbackParameterChecker.IsCorrectStrength(strength);
				
				if (!isCorrectParam) return;
				
				if (onSignalStrength == null)
					logger.Log(TraceLevel.Warning, "{0}.OnSignalStrengthIntern: {1}", ObjectName, ListenersAreMissing);
				
				DelegateHandlerProvider.SyncInvoke(onSignalStrength, strength);
			}
			catch (Exception ex)
			{
				logger.Log(TraceLevel.Error, ex);
			}
        }

		
		/// <summary>
		/// Both wrappers request the logger with the same type and name, so their entries share one
		/// log source and are told apart by ObjectName.
		/// </summary>
		private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.DeviceAdapter, "JalnetiaSdkWrapper");
		
		private static Action<IJalnetiaNetRegistrationData> onNetRegistrationDataChanged;
		private static Action<JalnetiaRadioAccessTechnology> onRadioAccessTechnologyChanged;
		private static Action<bool> onRoamingChanged;
		private static Action<int> onSignalStrength;
		
		/// <summary>
		/// Read and replaced only inside jalnetiaNetworkLock; the internal handlers never touch it.
		/// </summary>
		private static IJalnetiaNetwork jalnetiaNetwork = null;
		
		private static readonly object jalnetiaNetworkLock = new object();
	}
}
