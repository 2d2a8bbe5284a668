/*
 * Tracks the SIM's UltraCard state for the GUI and sends UltraCard USSD commands. A two-second
 * timer, run by StartResolving and StopResolving, polls the current SIM and the notification
 * setting and raises UltraCardOptionsUpdated when either differs from the previous poll; the event
 * also fires when the tool's VisibleAllowed changes. Commands are checked against the profile's
 * Enabled flag and then sent on a thread-pool thread, and the first available network triggers a
 * status request.
 */
namespace Galrotro.BusinessLogic
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Threading;
	using System.Timers;

	using Galrotro.LogEngine;
	using Galrotro.Core.Contracts;
	using Galrotro.Core.Interfaces;
	using Galrotro.Data;
	using Galrotro.DataAccessor;
	using Galrotro.Base.Contracts;

	internal sealed class UltraCardModel : IUltraCardModel
	{
		private System.Timers.Timer timer;
		private bool changed;
		private readonly Logger logger;

		/// <summary>
		/// Result of the previous poll, true only when the SIM reported UltraCard as True, compared
		/// on each tick to detect a change.
		/// </summary>
		private bool configuredAsSmsUltraCard;

		private readonly IGuiVisible visible;

		private readonly IMobileCore mobileCore;
		private readonly IUssdCommands ussdCommands;

		private DateTime setStatusTimeSent;

		public event MisaliaAction UltraCardOptionsUpdated;

		public bool UltraCardToolVisible
		{
			get
			{
				// The profile's UltraCard feature must be on first; the tool's own VisibleAllowed
				// can then only narrow it, and with no visible entry the result stays true.
				bool visibleAllowed = this.HasUltraCard;
				if (visibleAllowed && this.visible != null)
				{
					visibleAllowed = visible.VisibleAllowed;
				}

				return visibleAllowed;
			}
		}

		public bool IsUltraCardPresent
		{
			get
			{
				SimCard simCard = this.mobileCore.CurrentSim;
				// Any value other than DontKnow counts as present, so a SIM that answered False is
				// still present.
				return simCard != null && simCard.UltraCard != TFU.DontKnow;
			}
		}

		public bool ConfiguredAsSmsUltraCard 
		{
			get
			{
				SimCard simCard = this.mobileCore.CurrentSim;
				return simCard != null && simCard.UltraCard == TFU.True;
			}
		}

		public bool ShowUltraCardNotification { get; set; }

		public bool HasUltraCard
		{
			get
			{
				return OpcoSettings.Profile.HasUltraCard;
			}
		}

		public void StartResolving()
		{
			// The timer is created once and reused, so repeated StartResolving calls don't attach
			// Elapsed twice.
			if (timer == null)
			{
				timer = new System.Timers.Timer();
				timer.Interval = 2000;
				timer.Elapsed += TimerElapsed;
			}
			logger.Log(TraceLevel.Verbose, "UltraCardModel.StartResolving");
			timer.Start();
		}

		public void StopResolving()
		{
			if (timer != null)
			{
				timer.Stop();
				logger.Log(TraceLevel.Verbose, "UltraCardModel.StopResolving");
			}
		}
		public void ConfigureUltraCardAsMaster()
		{
			// Does nothing when the profile has no UltraCard section, which Send would
			// dereference.
			if (OpcoSettings.Profile.UltraCard != null)
			{
				logger.Log(TraceLevel.Verbose, "UltraCardModel.ConfigureUltraCardAsMaster");
				Send(Data.USSD.CTRL_CARD_AS_MASTER);
			}
		}

		internal UltraCardModel(IUssdCommands ussdCommands, IMobileCore mobileCore, IGuiVisibles visibles)
		{
			this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);
			this.changed = false;
			this.timer = null;
			this.configuredAsSmsUltraCard = false;
			this.ussdCommands = ussdCommands;
			this.mobileCore = mobileCore;
			// Subscribing here sends the status request on the first network without any call from
			// the GUI.
			this.mobileCore.FirstNetworkAvailable += new MisaliaAction(OnFirstNetworkAvailable);
			
			if (visibles != null)
			{
				this.visible = visibles["UltraCardTool"];

				if (this.visible != null)
				{
					this.visible.PropertyChanged += visible_PropertyChanged;
				}
			}
		}

		private void visible_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "VisibleAllowed")
			{
				OnUltraCardOptionsUpdated();
			}
		}

		private void OnFirstNetworkAvailable()
		{
			try
			{
				if (this.HasUltraCard)
				{
					Send(Data.USSD.CTRL_CARD_UPDATE_ULTRACARD_INFO);
				}
			}
			catch (Exception e)
			{
				logger.Log(TraceLevel.Error, e);
			}
		}

		/// <summary>
		/// Runs on a timer thread; exceptions are caught and logged here, and the timer keeps
		/// ticking.
		/// </summary>
		private void TimerElapsed(object sender, EventArgs e)
		{
			try
			{
				UpdateUltraCardStatus();
			}
			catch (Exception exception)
			{
				logger.Log(TraceLevel.Error, exception);
			}
		}

		private void UpdateUltraCardStatus()
		{
			GetUltraCardStatusFromSim();
			if (this.changed)
			{
				OnUltraCardOptionsUpdated();
				this.changed = false;
			}
		}

		private void OnUltraCardOptionsUpdated()
		{
			if (this.UltraCardOptionsUpdated != null)
			{
				this.UltraCardOptionsUpdated();
			}
		}

		private void GetUltraCardStatusFromSim()
		{
			this.changed = false;

			// Example: the profile flag turns from false to true, the property copies it, this
			// tick raises the event once, and the next tick finds them equal.
			if (this.ShowUltraCardNotification != MisaliaSettings.Profile.Notification.ShowUltraCardNotification)
			{
				this.ShowUltraCardNotification = MisaliaSettings.Profile.Notification.ShowUltraCardNotification;
				this.changed = true;
			}

			bool oldConfiguredAsSmsUltraCard = this.configuredAsSmsUltraCard;

			// Recomputed from scratch on each poll; a missing SIM reads as not configured, so
			// removing a configured card counts as a change.
			this.configuredAsSmsUltraCard = false;
			SimCard simCard = this.mobileCore.CurrentSim;
			if (simCard != null && simCard.UltraCard == TFU.True)
			{
				this.configuredAsSmsUltraCard = true;
			}

			if (oldConfiguredAsSmsUltraCard != this.configuredAsSmsUltraCard)
			{
				this.changed = true;
			}
		}

		private void Send(Data.USSD ultaCardOption)
		{
			using (Tracer tracer = new Tracer(ultaCardOption))
			{
				if (!OpcoSettings.Profile.UltraCard.Enabled)
				{
					tracer.WriteErrorLine("UltraCard not enabled");
					return;
				}

				// Queued on the thread pool so the caller returns before the USSD command is sent.
				ThreadPool.QueueUserWorkItem((object o) => CallUssd(ultaCardOption));
			}
		}

		private void CallUssd(Data.USSD ultaCardOption)
		{
			Tracer tracer = new Tracer();
			try
			{
				// Both cases store the option in the profile before sending: master sends the
				// Activate string, update sends Status, both with the same Timeout. Any other
				// option throws, and the catch logs it.
				switch (ultaCardOption)
				{
					case Data.USSD.CTRL_CARD_AS_MASTER:
						this.setStatusTimeSent = DateTime.Now;
						OpcoSettings.Profile.UltraCard.Option = ultaCardOption;
						ussdCommands.SendUssdCommand(Data.USSD.CTRL_CARD_AS_MASTER, OpcoSettings.Profile.UltraCard.Activate, OpcoSettings.Profile.UltraCard.Timeout);
						break;
					case Data.USSD.CTRL_CARD_UPDATE_ULTRACARD_INFO:
						OpcoSettings.Profile.UltraCard.Option = ultaCardOption;
						ussdCommands.SendUssdCommand(Data.USSD.CTRL_CARD_UPDATE_ULTRACARD_INFO, OpcoSettings.Profile.UltraCard.Status, OpcoSettings.Profile.UltraCard.Timeout);
						break;
					default:
						throw new InvalidOperationException("UltaCardOption: " + ultaCardOption);
				}
			}
			catch (Exception exception)
			{
				tracer.WriteErrorLine(exception);
			}
			finally
			{
				tracer.Dispose();
			}
		}
	}
}
