/*
 * Tracks a modem's radio access preference: the set of technologies it supports, the one currently
 * selected, and the last one requested. The supported set is worked out lazily from the device's
 * data class and then narrowed per manufacturer by the injected device behaviour. Requests go
 * through that behaviour, which may send a command or rewrite the selection through a ref.
 * OnSetBearerPreference commits the requested value only on success, and every outcome reaches
 * subscribers asynchronously through a lock-free event. An available-RAT change raised by the
 * shared MbbManager rereads the selection only while it is Automatic.
 */
namespace Galrotro.Jalnetia.Mbnsdk
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using Galrotro.Jalnetia.Contracts;
	using System.Diagnostics;
	using MbnHelper;

	internal class RadioAccessPreference
	{
		private MbbDevice mbbDevice;
		/// <summary>
		/// Backing delegate for OnSelectedRadioAccessPreference, replaced atomically by the event
		/// accessors.
		/// </summary>
		private JalnetiaActionWithResult<JalnetiaRadioAccessPreference> co;
		// initialise with non-zero values for detecting undefined cases
		private JalnetiaRadioAccessPreference lastSetPref = JalnetiaRadioAccessPreference.Automatic;
		/// <summary>
		/// Value that ResetSelectedPreference copies back into selectedPref.
		/// </summary>
		private JalnetiaRadioAccessPreference previousPref = JalnetiaRadioAccessPreference.Automatic;
		private JalnetiaRadioAccessPreference selectedPref = JalnetiaRadioAccessPreference.Automatic;
		/// <summary>
		/// Bit field of supported preferences; while it still equals Automatic,
		/// PopulateSupportedPrefs treats it as not yet computed.
		/// </summary>
		private JalnetiaRadioAccessPreference supportedPrefs = JalnetiaRadioAccessPreference.Automatic;
		private readonly MbnCallsManager mbnCallsManager;
		private readonly MbbManager m_mbbManager;
		private readonly IDeviceBehaviour deviceBehaviour;

		internal RadioAccessPreference(MbbDevice device, IDeviceBehaviour deviceBehaviour)
		{
			this.mbbDevice = device;
			this.deviceBehaviour = deviceBehaviour;
			this.mbnCallsManager = MbnCallsManager.GetObject();
			this.m_mbbManager = MbbManager.GetObject();
			// Subscribed once per instance, so every later available-RAT change reaches this
			// object's handler.
			this.m_mbbManager.OnAvailableRATChanged += this.OnAvailableRATChangedHandler;
		}

		internal void SetSelectedRadioAccessPreference(JalnetiaRadioAccessPreference ratPreference, object state, MbbDevice device)
		{
			JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA IN:SetSelectedRadioAccessPreference({0})", ratPreference.ToString());
			IJalnetiaRequestResult result;

			// Requesting the current selection or Automatic sends no command; listeners still get a
			// callback with Busy and the current selection.
			if (ratPreference == this.selectedPref || ratPreference == JalnetiaRadioAccessPreference.Automatic)
			{
				JalnetiaLogger.Log(TraceLevel.Info, "Don't change already selectedRadioAccessPreference({0})", this.selectedPref.ToString());
				result = new JalnetiaRequestResult(state, JalnetiaError.Busy);
				this.FireOnSelectedRadioAccessPreference(this.selectedPref, result);
				return;
			}

			// This check comes after the early return, so a null state passes when the request
			// needs no command.
			if (state == null)
			{
				throw new ArgumentNullException("state");
			}

			this.mbbDevice = device;
			// Recorded before the command goes out so OnSetBearerPreference can commit or report
			// this value when the result arrives.
			this.lastSetPref = ratPreference;

			// The behaviour receives supportedPrefs, so the set must be computed before the call.
			this.PopulateSupportedPrefs();
			// deviceBehaviour may rewrite selectedPref through the ref; a false return means no
			// command went out, so listeners get OperationNotSupportedByDevice with the unchanged selection.
			bool cmdSent = this.deviceBehaviour.SetSelectedRadioAccessPreference(ref this.selectedPref, this.supportedPrefs, ratPreference, device, state);

			if (!cmdSent)
			{
				result = new JalnetiaRequestResult(state, JalnetiaError.OperationNotSupportedByDevice);
				this.FireOnSelectedRadioAccessPreference(this.selectedPref, result);
			}
		}

		internal JalnetiaRadioAccessPreference SupportedRadioAccessPreferences
		{
			get
			{
				// Computes the set on first read once the device reports a known data class; until
				// then it returns Automatic.
				this.PopulateSupportedPrefs();
				return this.supportedPrefs;
			}
		}

		internal JalnetiaRadioAccessPreference SelectedRadioAccessPreference
		{
			get
			{
				return this.selectedPref;
			}
		}

		internal void ResetSelectedPreference()
		{
			if (this.previousPref != this.selectedPref)
			{
				this.selectedPref = this.previousPref;
			}

			JalnetiaLogger.Log(TraceLevel.Info, "ResetSelectedPreference; selectedPref={0}", this.selectedPref.ToString());
		}

		internal void ReadAndStoreSelectedPreference()
		{
			JalnetiaLogger.Log(TraceLevel.Info, "RAP Handler for SimAccessible");
			this.PopulateSupportedPrefs();
			this.deviceBehaviour.ReadAndStoreSelectedPreference(this.supportedPrefs, ref this.selectedPref, this.mbbDevice, this.lastSetPref);
		}

		/// <summary>
		/// Completion callback for a set request: selectedPref takes lastSetPref only when the
		/// error is None. Listeners receive lastSetPref even on failure, not the unchanged
		/// selection.
		/// </summary>
		internal void OnSetBearerPreference(IJalnetiaRequestResult result)
		{
			MbnHelperLogger.Log(TraceLevel.Info, "OnSetBearerPreference");

			if (result.Error == JalnetiaError.None)
			{
				this.selectedPref = this.lastSetPref;
			}

			this.FireOnSelectedRadioAccessPreference(this.lastSetPref, result);
		}

		internal void OnAvailableRATChangedHandler(MbbRegistration registration)
		{
			// A fixed, non-Automatic choice is kept; only an Automatic selection is reread from
			// the device.
			if (this.selectedPref != JalnetiaRadioAccessPreference.Automatic)
			{
				JalnetiaLogger.Log(TraceLevel.Info, "OnAvailableRATChangedHandler: do nothing");
			}
			else
			{
				// Uses supportedPrefs as stored, without calling PopulateSupportedPrefs first.
				this.deviceBehaviour.ReadAndStoreSelectedPreference(this.supportedPrefs, ref this.selectedPref, this.mbbDevice, this.lastSetPref);
			}
		}

		public event JalnetiaActionWithResult<JalnetiaRadioAccessPreference> OnSelectedRadioAccessPreference
		{
			add
			{
				JalnetiaActionWithResult<JalnetiaRadioAccessPreference> original;
				JalnetiaActionWithResult<JalnetiaRadioAccessPreference> updated;

				// Compare-exchange loop: if another thread replaced co between the read and the
				// exchange, the combine is retried on the new value, so a concurrent add is not
				// lost.
				do
				{
					original = this.co;
					updated = (JalnetiaActionWithResult<JalnetiaRadioAccessPreference>)Delegate.Combine(original, value);
				} while (Interlocked.CompareExchange(ref this.co, updated, original) != original);
			}

			remove
			{
				JalnetiaActionWithResult<JalnetiaRadioAccessPreference> original;
				JalnetiaActionWithResult<JalnetiaRadioAccessPreference> updated;

				// Same retry loop as add, using Delegate.Remove.
				do
				{
					original = this.co;
					updated = (JalnetiaActionWithResult<JalnetiaRadioAccessPreference>)Delegate.Remove(original, value);
				} while (Interlocked.CompareExchange(ref this.co, updated, original) != original);
			}
		}

		private void FireOnSelectedRadioAccessPreference(JalnetiaRadioAccessPreference rat, IJalnetiaRequestResult result)
		{
			JalnetiaLogger.Log(TraceLevel.Info, "JALNETIA OUT:OnSelectedRadioAccessPreference:Error:{0};RAT:{1}", result.Error, rat.ToString());
			// Subscribers are invoked through DelegateHandler.AsyncInvoke rather than directly on
			// the caller's thread.
			DelegateHandler.AsyncInvoke<JalnetiaRadioAccessPreference>(this.co, rat, result);
		}

		private void PopulateSupportedPrefs()
		{
			// Fills the set only while it still holds the Automatic sentinel and the device
			// reports a known data class; once filled, it is not recomputed.
			if (this.supportedPrefs == JalnetiaRadioAccessPreference.Automatic && this.mbbDevice != null && this.mbbDevice.Capabilities != null && this.mbbDevice.Capabilities.DataClass != MbnApiDataClass.Unknown)
			{
				this.supportedPrefs = this.TranslateDataClassToRAP_BitField(this.mbbDevice.Capabilities.DataClass);
				Manufacturer mfr = this.mbbDevice.GetMfr();
				// The manufacturer-specific behaviour may clear flags the hardware cannot use.
				this.deviceBehaviour.FilterOutUnavailablePrefs(ref this.supportedPrefs, mfr);
			}
		}

		private JalnetiaRadioAccessPreference TranslateDataClassToRAP_BitField(MbnApiDataClass mbbDataClass)
		{
			JalnetiaLogger.Log(TraceLevel.Info, "mbbDataClass=" + mbbDataClass.ToString());
			// Starts from an empty bit field and ORs in a pair of flags for each family. For
			// example, Gprs|Hsdpa yields GprsOnly|GprsPreferred|G3Only|G3Preferred.
			JalnetiaRadioAccessPreference drap = 0;

			// Edge is counted with Gprs, so either one enables the GPRS pair.
			if ((mbbDataClass & MbnApiDataClass.Gprs) != 0 || (mbbDataClass & MbnApiDataClass.Edge) != 0)
			{
				drap |= JalnetiaRadioAccessPreference.GprsOnly | JalnetiaRadioAccessPreference.GprsPreferred;
			}

			// Any of Umts, Hsdpa or Hsupa enables the 3G pair.
			if ((mbbDataClass & MbnApiDataClass.Umts) != 0 ||
				(mbbDataClass & MbnApiDataClass.Hsdpa) != 0 ||
				(mbbDataClass & MbnApiDataClass.Hsupa) != 0)
			{
				drap |= JalnetiaRadioAccessPreference.G3Only | JalnetiaRadioAccessPreference.G3Preferred;
			}

			if ((mbbDataClass & MbnApiDataClass.Lte) != 0)
			{
				// LTE capability maps onto the two G4 flags, so 4G support is expressed
				// through them.
				drap |= JalnetiaRadioAccessPreference.G4Only | JalnetiaRadioAccessPreference.G4Preferred;
			}

			JalnetiaLogger.Log(TraceLevel.Info, "drap=" + drap.ToString());
			return drap;
		}
	}
}
