using System;
using System.Diagnostics;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Model.Shared;
using Galrotro.LogEngine;
using Galrotro.Resources;
using System.Windows.Forms;

namespace Galrotro.Gui.Model.Device
{
	/// <summary>
	/// Handles management of the device.
	/// </summary>
	internal class DeviceManager
	{
		private readonly Logger logger;
		private readonly IL2MobileCore mobileCore;
		private int carrierIdBeforeQueryNetworks;
		private readonly IL2CoreGuiSeparation coreGuiSeparation;
		private readonly DeviceLogicModel parent;
		private readonly ICoreInstanceProvider coreInstanceProvider;
		private readonly ICommonDialogsModel commonDialogs;
		private Action signalCurrentDeviceChanges;
		private readonly IProgressBarLogicModel progressBarLogic;

		/// <summary>
		/// Called to signal DevicePane about changes in Current device
		/// </summary>
		internal event Action SignalCurrentDeviceChanges
		{
			// The add and remove accessors swap the delegate with a compare-and-exchange loop, so
			// concurrent subscribers from different threads never lose each other; the loop
			// retries until no other thread changed the field in between.
			add
			{
				Action action = signalCurrentDeviceChanges;
				Action action2;
				do
				{
					action2 = action;
					var action3 = (Action)Delegate.Combine(action2, value);
					action = System.Threading.Interlocked.CompareExchange(ref signalCurrentDeviceChanges, action3, action2);
				}
				while (action != action2);
			}

			remove
			{
				Action action = signalCurrentDeviceChanges;
				Action action2;
				do
				{
					action2 = action;
					var action3 = (Action)Delegate.Remove(action2, value);
					action = System.Threading.Interlocked.CompareExchange(ref signalCurrentDeviceChanges, action3, action2);
				}
				while (action != action2);
			}
		}

		/// <summary>
		/// Called when the current device is changed in Core or in CurrentDevice
		/// </summary>
		private void FireSignalCurrentDeviceChanges()
		{
			// Copying to a local first means a handler removed on another thread after the null
			// check cannot cause a null invocation.
			var action = signalCurrentDeviceChanges;
			if (action != null)
			{
				action();
			}
		}

		/// <summary>
		/// Creates the device manager.
		/// </summary>
		internal DeviceManager(DeviceLogicModel parent, IProgressBarLogicModel progressBarLogic, ICommonDialogsModel commonDialogs, ICoreInstanceProvider coreInstanceProvider)
		{
			logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);
			using (Tracer tracer = new Tracer())
			{
				// Construction failures are only traced, so a manager can exist without core
				// instances or the cancel subscription.
				try
				{
					// There is a circular reference between DeviceManager and DeviceLogicModel
					// This is because we want update the available networks in the progress bar window (the networks are present in the DeviceList) 
					// and we also want! to register for an event if a user cancels the progress bar window (The DeviceLogicModel eventually handles that event).
					this.progressBarLogic = progressBarLogic;
					this.parent = parent;

					this.commonDialogs = commonDialogs;

					this.coreInstanceProvider = coreInstanceProvider;
					mobileCore = this.coreInstanceProvider.GetInstanceOf<IL2MobileCore>();
					coreGuiSeparation = this.coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();

					// The device manager needs to be able to react when the progress bar window is canceled,
					// so it registers for the corresponding event:
					this.progressBarLogic.ProgressBarWindowCanceled += OnProgressBarWindowCanceled;
				}
				catch (Exception ex)
				{
					tracer.WriteErrorLine(ex);
				}
			}
		}

		/// <summary>
		/// Called if user cancels the Progress bar window.
		/// </summary>
		private void OnProgressBarWindowCanceled(ProgressbarType type)
		{
			// All progress bar windows share one cancel event, so only the available-networks
			// window is handled here.
			if (type != ProgressbarType.ViewAvailableMobiles)
			{
				// The cancel event belongs to another progress bar window, we must not react on it.
				return;
			}

			// If the search is no longer shown, the cancel has already been handled or the search
			// finished, so the operator is not reselected.
			if (!parent.ShowAvailableNetworks)
			{
				return;
			}

			// Querying is stopped and the window closed before the previous operator is selected
			// again.
			mobileCore.StopQueryingAvailableNetworks();
			progressBarLogic.StopProgressBarInAnyThread(ServiceType.None);

			parent.ShowAvailableNetworks = false;

			// Select operator manually:
			int carrierId = carrierIdBeforeQueryNetworks;
			// The carrier and RAT preference saved when the search began are restored, so
			// cancelling returns to the operator used before the search.
			PreferredWanConnection preferredWanConnection = parent.RatPreferenceBeforeQueryNetworks;

			mobileCore.SelectOperatorManually(carrierId, preferredWanConnection);
		}

		/// <summary>
		/// Called to send a networks device view available Mobile
		/// </summary>
		internal void ViewAvailableMobile()
		{
			using (Tracer tracer = new Tracer())
			{
				try
				{
					ConnectionData connectionData = mobileCore.ReadMobileConnectionData();

					// This must be read before querying starts, because cancelling later restores
					// this carrier.
					carrierIdBeforeQueryNetworks = connectionData.CarrierID;

					// FireSignalCurrentDeviceChanges called to update networks device information
					FireSignalCurrentDeviceChanges();

					// Start the progress bar here (The Gui must know about progressbar usage since it display it).
					progressBarLogic.StartViewingAvailableNetworksProgressBarInAnyThread();

					// Reset to the default value.
					parent.ViewAvailableMobilesIsCanceled = false;
					// The flags are set before the query starts so a cancel or a result arriving
					// immediately sees the search as running.
					parent.QueryAvailableNetworkInProgress = true;
					parent.ShowAvailableNetworks = true;
					logger.Log(TraceLevel.Info, "QueryAvailableNetworks: ManualSearch");
					mobileCore.QueryAvailableNetworks();
				}
				catch (Exception ex)
				{
					tracer.WriteErrorLine(ex);
				}
			}
		}

		/// <summary>
		/// Called to send either Enable or Disable Device, response is returned when the operation has completed.
		/// </summary>
		internal void EnableDisableMobileDevice(GuiMobileDevice mobileDevice, bool enable)
		{
			// Failures are shown to the user as an exception dialog, not only traced as in the
			// other methods.
			try
			{
				string testString = enable ? "enable" : "disable";
				logger.Log(TraceLevel.Verbose, "The user would like to {0} the device {1}.", testString, mobileDevice.Name);

				// Check that we're in an appropriate connection state.
				State connectionState = mobileCore.ReadMobileConnectionData().ConnectionState;
				// Only the Connected state blocks the change; every other state lets the request
				// through.
				if (connectionState == State.Connected)
				{
					logger.Log(TraceLevel.Verbose, "The core has decided not to allow enabling/disabling the device (it is currently connected).");
					DisplayErrorMessage(Strings.CannotEditConnectedDevice);
					return;
				}

				mobileCore.SoftwareEnableOrDisableDevice(mobileDevice.Id, enable);
				logger.Log(TraceLevel.Verbose, "The core is enabling/disabling the device.");

				// The progress bar starts after the core call returns, so if that call throws, no
				// progress window is left open.
				progressBarLogic.StartEnablingOrDisablingProgressBarInAnyThread(enable);
			}
			catch (Exception ex) 
			{
				// Report the issue to the UI.
				commonDialogs.DisplayException(ex);
			}
		}

		/// <summary>
		/// Called to display the Error Message
		/// </summary>
		private void DisplayErrorMessage(string messageBoxText)
		{
			logger.Log(TraceLevel.Verbose, "ReportError: {0}", messageBoxText);

			DisplayMessageArguments args = new DisplayMessageArguments(MessageType.OneOptionButton);
			args.MessageBoxCaption = coreGuiSeparation.OpcoProfileDisplayApplicationName;
			args.MessageBoxText = messageBoxText;
			args.Icon = MessageBoxIcon.Error;
			// The error box is not forced on top of other windows.
			args.TopMost = false;
			args.OptionButton1Text = Strings.ButtonOK;
			commonDialogs.DisplayMessage(args);
		}
	}
}
