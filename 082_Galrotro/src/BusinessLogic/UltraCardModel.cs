/*
 * Tracks the SIM's UltraCard state and tells listeners when options shown to the user change.
 * StartResolving polls every two seconds, and each tick compares the notification setting and the
 * SIM's Master status with the last seen values. UltraCardOptionsUpdated is raised only on a
 * change, or when the UltraCardTool visibility entry changes VisibleAllowed. USSD commands run on
 * the thread pool: a status query when the core first reports a network, and activation from
 * ConfigureUltraCardAsMaster.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Core.Interfaces;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Timer = System.Timers.Timer;

namespace Galrotro.BusinessLogic
{
	internal sealed class UltraCardModel : IUltraCardModel
	{
		/// <summary>
		/// The first StartResolving creates this timer and later calls reuse it, so repeated starts
		/// never attach a second Elapsed handler.
		/// </summary>
		private Timer timer;
		/// <summary>
		/// GetUltraCardStatusFromSim sets this flag and each tick clears it, so it only reports
		/// changes found by the latest poll.
		/// </summary>
		private bool changed;
		private readonly Logger logger;
		private bool configuredAsSmsUltraCard;
		private readonly IGuiVisible visible;
		private readonly IMobileCore mobileCore;
		private readonly IUssdCommands ussdCommands;

		public event Action UltraCardOptionsUpdated;

		public bool UltraCardToolVisible
		{
			get
			{
				// The result is false whenever the profile has no UltraCard. Otherwise it is
				// VisibleAllowed from the UltraCardTool entry, or true when there is no such
				// entry.
				bool visible = this.HasUltraCard;
				if (visible && this.visible != null)
				{
					visible = this.visible.VisibleAllowed;
				}

				return visible;
			}
		}

		public bool IsUltraCardPresent
		{
			get
			{
				IL2CoreSimInfo simInfo = this.mobileCore.CurrentSimInfo;
				// Any value other than None counts as present, while ConfiguredAsSmsUltraCard
				// accepts only Master.
				return simInfo != null && simInfo.UltraCard != TFU.None;
			}
		}

		public bool ConfiguredAsSmsUltraCard
		{
			get
			{
				IL2CoreSimInfo simInfo = this.mobileCore.CurrentSimInfo;
				return simInfo != null && simInfo.UltraCard == TFU.Master;
			}
		}

		public bool ShowUltraCardNotification { get; set; }

		public bool HasUltraCard
		{
			get { return OpcoSettings.Profile.HasUltraCard; }
		}

		public void StartResolving()
		{
			if (this.timer == null)
			{
				this.timer = new Timer();
				// Elapsed fires every 2000 ms on thread-pool threads until StopResolving, so
				// UltraCardOptionsUpdated is raised off the UI thread.
				this.timer.Interval = 2000;
				this.timer.Elapsed += this.TimerElapsed;
			}

			this.logger.Log(TraceLevel.Verbose, "UltraCardModel.StartResolving");
			this.timer.Start();
		}

		public void StopResolving()
		{
			if (this.timer != null)
			{
				this.timer.Stop();
				this.logger.Log(TraceLevel.Verbose, "UltraCardModel.StopResolving");
			}
		}

		public void ConfigureUltraCardAsMaster()
		{
			Galrotro.Platform.UltraCardDef uc = OpcoSettings.Profile.UltraCard;

			if (uc != null)
			{
				this.logger.Log(TraceLevel.Info, "UltraCardModel.ConfigureUltraCardAsMaster");
				this.Send(USSD.Master);
			}
		}

		internal UltraCardModel(IUssdCommands ussdCommands, IMobileCore mobileCore, IGuiVisibles visibles)
		{
			this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Core);
			this.changed = false;
			this.timer = null;
			this.configuredAsSmsUltraCard = false;
			this.ussdCommands = ussdCommands;
			this.mobileCore = mobileCore;
			// mobileCore must not be null. The status query waits until the core first reports a
			// network.
			this.mobileCore.FirstNetworkAvailable += this.OnFirstNetworkAvailable;

			// Without visibles, or without an UltraCardTool entry, UltraCardToolVisible falls back
			// to HasUltraCard alone.
			if (visibles != null)
			{
				this.visible = visibles["UltraCardTool"];
				if (this.visible != null)
				{
					this.visible.PropertyChanged += this.visible_PropertyChanged;
				}
			}
		}

		private void visible_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "VisibleAllowed")
			{
				this.OnUltraCardOptionsUpdated();	
			}
		}

		private void OnFirstNetworkAvailable()
		{
			try
			{
				if (this.HasUltraCard)
				{
					this.Send(USSD.QueryStatus);
				}
			}
			catch (Exception ex)
			{
				this.logger.Log(TraceLevel.Error, ex);
			}
		}

		private void TimerElapsed(object sender, EventArgs e)
		{
			try
			{
				// Exceptions are caught and logged here so a failed poll does not escape the timer
				// callback, and the next tick polls again.
				this.UpdateUltraCardStatus();
			}
			catch (Exception ex)
			{
				this.logger.Log(TraceLevel.Error, ex);
			}
		}

		private void UpdateUltraCardStatus()
		{
			this.GetUltraCardStatusFromSim();

			if (this.changed)
			{
				this.OnUltraCardOptionsUpdated();
				this.changed = false;
			}
		}

		private void OnUltraCardOptionsUpdated()
		{
			Action eh = this.UltraCardOptionsUpdated;
			if (eh != null)
			{
				eh();
			}
		}

		/// <summary>
		/// Example: if the last poll saw no Master and the SIM now reports Master, both flags flip,
		/// changed becomes true and one event is raised. The next tick sees Master again and raises
		/// nothing. A null SIM info counts as not Master.
		/// </summary>
		private void GetUltraCardStatusFromSim()
		{
			this.changed = false;

			if (this.ShowUltraCardNotification != MisaliaSettings.Profile.Notification.ShowUltraCardNotification)
			{
				this.ShowUltraCardNotification = MisaliaSettings.Profile.Notification.ShowUltraCardNotification;
				this.changed = true;
			}

			bool wasSmsUltraCard = this.configuredAsSmsUltraCard;
			this.configuredAsSmsUltraCard = false;

			IL2CoreSimInfo simInfo = this.mobileCore.CurrentSimInfo;
			if (simInfo != null && simInfo.UltraCard == TFU.Master)
			{
				this.configuredAsSmsUltraCard = true;
			}
			
			if (wasSmsUltraCard != this.configuredAsSmsUltraCard)
			{
				this.changed = true;
			}
		}

		private void Send(USSD ultaCardOption)
		{
			using (Tracer tracer = new Tracer(ultaCardOption))
			{
				// This is checked on the caller's thread before queueing. When UltraCard is
				// disabled, nothing is sent and the error goes to the tracer.
				if (!OpcoSettings.Profile.UltraCard.Enabled)
				{
					tracer.WriteErrorLine("UltraCard not enabled");
					return;
				}

				// The USSD exchange runs later on a pool thread, so Send returns before the
				// command is sent and this tracer's scope has already closed.
				ThreadPool.QueueUserWorkItem(param => this.CallUssd(ultaCardOption));
			}
		}

		private void CallUssd(USSD ultaCardOption)
		{
			using (Tracer tracer = new Tracer())
			{
				// Everything is caught, including the unknown-option case below, because an
				// exception escaping a thread-pool work item would end the process.
				try
				{
					switch (ultaCardOption)
					{
						case USSD.Master:
							this.ussdCommands.SendUssdCommand(USSD.Master,
							                                  OpcoSettings.Profile.UltraCard.Activate,
							                                  OpcoSettings.Profile.UltraCard.Timeout);
							break;
						case USSD.QueryStatus:
							this.ussdCommands.SendUssdCommand(USSD.QueryStatus,
							                                  OpcoSettings.Profile.UltraCard.Status,
							                                  OpcoSettings.Profile.UltraCard.Timeout);
							break;
						default:
							throw new InvalidOperationException("UltaCardOption: " + ultaCardOption);
					}
				}
				catch (Exception ex)
				{
					tracer.WriteErrorLine(ex);
				}
			}
		}
	}
}
