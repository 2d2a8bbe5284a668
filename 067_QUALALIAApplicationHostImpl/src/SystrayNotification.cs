using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System;
using Galrotro.Base.CppInternals;
using Galrotro.Base.Contracts;
using Galrotro.CommonDialogs;
using Galrotro.Common;
using Galrotro.Core.Contracts;
using Galrotro.DataAccessor;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Resources;
using State = Galrotro.Data.State;
using IGuiAdapter = Galrotro.Gui.Interfaces.Adapter.IGuiAdapter;

namespace QUALALIA.ApplicationHost.Impl
{
	/// <summary>
	/// Control the functionality of the systray overlay object.
	/// </summary>
	internal class SystrayNotification
	{

		/// <summary>
		/// Initializes the systray notification.
		/// </summary>
		internal SystrayNotification(ServiceManager servicemanager, IGuiAdapter guiAdapter)
		{
			this.guiAdapter = guiAdapter;
			this.serviceManager = servicemanager;
			this.notificationIcon = guiAdapter.NotificationIcon;
			notificationIcon.Icon = GuiElements.MobileBroadbandIcon;
			notificationIcon.Visible = false;

			SetStdViewFlag(guiAdapter.IsStandardView);
			guiAdapter.ViewSwitched += delegate(bool isStandardView)
			                           	{
			                           		SetStdViewFlag(isStandardView);
			                           	};

			Icon = Images.MISALIA_app_icon;
			lastState = State.UNKNOWN;
			Icon deviceIcon = GuiElements.MobileBroadbandIcon;
			if (deviceIcon != null)
				Icon = deviceIcon;

			this.guiAdapter.ConnectionClickEvent +=new Action(ContextMenuNotificationConnect_Click);
			connectionTime = new System.Windows.Forms.Timer();
			connectionTime.Interval = 1000;
			connectionTime.Tick += delegate(Object sender, EventArgs e)
			                       	{
			                       		UpdateConnectionTime();
			                       	};
			// The timer starts before the menu is set up, but a Windows Forms timer ticks on the
			// UI thread, so no tick runs until this constructor returns.
			connectionTime.Enabled = true;
			
			InitContextMenuNotification();

			SetNotification();
		}


		/// <summary>
		/// Represents the Logger class.
		/// </summary>
		protected static Galrotro.LogEngine.Logger logger = LoggerProvider.GetKnownLogger(Galrotro.LogEngine.KnownLoggerType.TRAY, "STRY");

		// last state of the connection
		private State lastState;
		internal INotificationArea overlayAdapter;

		/// <summary>
		/// Represents the context menu of the notification icon.
		/// </summary>
		private ContextMenuStrip ContextMenuNotification;
		/// <summary>
		/// Represents the NotificationIcon control.
		/// </summary>
		private NotifyIcon notificationIcon;
		/// <summary>
		/// Represents the guiAdapter control.
		/// </summary>
		private readonly IGuiAdapter guiAdapter;
		/// <summary>
		/// Represents the serviceManager control.
		/// </summary>
		private ServiceManager serviceManager;
		/// <summary>
		/// Represents the Timer control.
		/// </summary>
		private Timer connectionTime;

		/// <summary>
		/// Represents whether the bubble is active or not
		/// </summary>
		public bool IsNotActive { get { return !overlayAdapter.Visible || overlayAdapter.InBackground; } }

		/// <summary>
		/// Function for creating the tray notification.
		/// </summary>
		internal void SetNotification()
		{
			int buttonCount = 0;

			logger.Log(System.Diagnostics.TraceLevel.Verbose, "SetNotification: " + StackHandler.GetCaller());
			try
			{
				if (overlayAdapter != null)
				{
					// remove old buttons 
					if (!overlayAdapter.EulaIsSet)
					{
						// if eula is not set than return
						return;
					}

					// Walk backwards so that removing an item does not shift the indexes still to
					// be visited. Every item is cast to ToolStripMenuItem, so a separator in the
					// menu would throw here and abort the whole refresh into the catch.
					for (int i = ContextMenuNotification.Items.Count - 1; i >= 0; i--)
					{
						var item = ((ToolStripMenuItem)ContextMenuNotification.Items[i]);
						// Only names with prefix "USERBUTTON00" are removed, which matches the
						// "D4" names created below for counts 0 to 99.
						if (item.Name.StartsWith("USERBUTTON00", StringComparison.Ordinal))
						{
							ContextMenuNotification.Items.Remove(item);
						}
						else if ((item.ToString().Contains(Strings.ContextOpenSMS)))
						{
							// The SMS feature check reads OpcoSettings, while the program lookup
							// below reads MisaliaSettings; the entry gets its Tag from the first SMS
							// program found. If none exists, the Tag is left as it was.
							if (OpcoSettings.Profile.Features.SMS == false)
							{
								ContextMenuNotification.Items.Remove(item);
							}
							else
							{
								// if SMS must be displayed, reate specific sms program entry to make sure correct handling
								foreach (QualaliaProgram program in MisaliaSettings.Profile.UserButtons.ProgramList)
								{
									if (program.ProgramType == L0ApplicationType.SMS)
									{
										item.Tag = program;
										break;
									}
								}
							}
						}
					}

					overlayAdapter.HideNotification();
				}

				IList<IProgram> OverlayItems = new List<IProgram>(guiAdapter.ShortcutProgramsForNotificationBar);
				if (OverlayItems.Count != 0)
				{
					ArrayList optionalMenuItems = new ArrayList();
					// collect how many time the item was already added to the list
					var counter = new Dictionary<Guid, DictionaryEntry>(OverlayItems.Count);
					foreach (IProgram program in OverlayItems)
					{
						DictionaryEntry menuitem;
						if (counter.TryGetValue(program.UniqueId, out menuitem))
						{
							int value = (int)menuitem.Value + 1;
							counter.Remove(program.UniqueId);
							counter.Add(program.UniqueId, new DictionaryEntry(0, value));
						}
						else
						{
							counter.Add(program.UniqueId, new DictionaryEntry(0, 1));
						}
					}

					foreach (IProgramEx item in OverlayItems)
					{
						// buttonCount counts only items actually added, so this caps the list
						// regardless of how many inputs are skipped.
						if (buttonCount + 1 == 10)
						{
							// if we have more than 10 buttons, just discard them
							break;
						}

						QualaliaProgram qualaliaProgram = item.QualaliaProgram;

						// trying to add programs from USER CUSTOM category (4194304), Manufacturer category (2097152) or category 16 only
						// but never internal programs (2048 in category) because this would freeze the app
						if ((qualaliaProgram != null) && ((int)qualaliaProgram.CreateIn & 6291472) != 0 && !qualaliaProgram.Mode.Equals(L0StartModus.unknown))
						{
							// client programs started with a connecting command line can run without an existing connection
							bool runNotConnected = (qualaliaProgram.ProgramType == L0ApplicationType.client && (qualaliaProgram.Mode == L0StartModus.commandLineConnect || qualaliaProgram.Mode == L0StartModus.commandLineConnectDisconnect));

							// these program always needs a connection to work, no matter when created in which category
							bool alwaysConected =
								qualaliaProgram.ProgramType == L0ApplicationType.email
								|| (qualaliaProgram.ProgramType == L0ApplicationType.SMS && OpcoSettings.Profile.Features.SMS)
								|| (qualaliaProgram.ProgramType == L0ApplicationType.VPN && OpcoSettings.Profile.Features.VPN);

							if (runNotConnected || alwaysConected)
							{

								Image programImage=null;
								// An image failure leaves programImage null so the item falls back
								// to item.Image instead of dropping the program.
								try
								{
									programImage = qualaliaProgram.ProgramType == L0ApplicationType.VPN ? Images.VPN.ToBitmap() : qualaliaProgram.ProgramImage(16);
								}
								catch (Exception)
								{
								}
								var programIcon = new ToolStripMenuItem
								                  	{
								                  		Name = "USERBUTTON" + buttonCount.ToString("D4"),
								                  		Text = item.Name,
								                  		ToolTipText = item.Tooltip,
								                  		Tag = qualaliaProgram
								                  	};
								if (programImage != null)
								{
									programIcon.Image = programImage;
								}
								else
									if (item.Image != null)
									{
										programIcon.Image = item.Image;
									}
								programIcon.Click += (sender, e) => guiAdapter.StartProgram((ToolStripMenuItem)sender);
								
								optionalMenuItems.Add(programIcon);
								buttonCount++;
							}
						}
					}

					buttonCount = 0;
					if ( EnvironmentData.GetInstance().Opco.IsDefaultOPCO())
					{
						// On the default OPCO, inserts start at position 1 (7 + -6) unless an SMS
						// entry is removed below, which resets the offset to 0.
						buttonCount = -6; // count down because because we need the position to stay the same and not decrease
					}

					// we remove SMS from the list (position can change from opco to other opco)
					// the real SMS entry is already part of the menu
					int i = 0;
					foreach (ToolStripMenuItem menuitem in optionalMenuItems)
					{
						// The match is either an exact match or the item text occurring inside the
						// SMS caption. So an item with a shorter text that is part of that caption
						// is also removed.
						if (menuitem.Text == Strings.ContextOpenSMS || Strings.ContextOpenSMS.Contains(menuitem.Text))
						{
							// Removing while enumerating is allowed here only because the loop
							// breaks right after; continuing would throw from the ArrayList
							// enumerator.
							optionalMenuItems.Remove(menuitem);
							buttonCount = 0;
							// remove sms button and keep the position of the real one
							break;
						}
						i++;
					}
	
					foreach (ToolStripMenuItem item in optionalMenuItems)
					{
						if (buttonCount == i)
						{
							// increment by one after passing the original sms button
							buttonCount++;
						}
						// Fixed base offset 7 into the context menu; Insert throws if 7 +
						// buttonCount exceeds the current item count, which the outer catch then
						// logs.
						ContextMenuNotification.Items.Insert(7 + buttonCount, item);
						buttonCount++;
					}

				}
				
				// and the notification
				if (overlayAdapter == null)
				{
					overlayAdapter = guiAdapter.NotificationArea;
				}
				else
				{
					// Detach every handler previously attached, tracked by the DoubleClick
					// counter, so re-running SetNotification does not stack duplicate double-click
					// handlers.
					while (overlayAdapter.DoubleClick > 0)
					{
						overlayAdapter.NotificationIcon.DoubleClick -= NotificationIcon_DoubleClick;
						overlayAdapter.DoubleClick--;
					}
				}

				overlayAdapter.SetNotification(
					ContextMenuNotification,
					Strings.SystrayNoConnection,
					Icon);

				// The adapter may supply its own NotifyIcon, so the field is re-pointed to it for
				// UpdateNotificationMenu.
				notificationIcon = overlayAdapter.NotificationIcon;
				UpdateNotification();
				overlayAdapter.IsSystrayInitialized = true;
				// Attach exactly once; the counter is kept in step with the subscription so the
				// loop above can undo it.
				if (overlayAdapter.NotificationIcon != null && overlayAdapter.DoubleClick == 0)
				{
					overlayAdapter.NotificationIcon.DoubleClick += NotificationIcon_DoubleClick;
					overlayAdapter.DoubleClick++;
				}
			}
			catch (Exception ex)
			{
				logger.Log(System.Diagnostics.TraceLevel.Error, ex);
			}
		}

		/// <summary>
		/// A double click function that activates the main standard window
		/// </summary>
		private void NotificationIcon_DoubleClick(object sender, EventArgs e)
		{
			guiAdapter.DoOpenView();
		}

		/// <summary>
		/// Set/declare the Standard Window flag 
		/// </summary>
		/// <param name="stdView">True if the Standard view is used.</param>
		private void SetStdViewFlag(bool stdView)
		{
			try
			{
				if (overlayAdapter != null)
				{
					// in case the systray is still in background, recreate attachements
					if (overlayAdapter.InBackground)
					{
						overlayAdapter.InBackground = false;
						overlayAdapter.CreateAttachments();
					}

					overlayAdapter.HideBalloon();

					IService service = serviceManager.GetPreferredService();
					if (service != null)
					{
						overlayAdapter.UpdateSysTrayIcon(service);
					}
				}

				logger.Log(System.Diagnostics.TraceLevel.Verbose, "StandardWindow:" + stdView);
			}
			catch (Exception ex)
			{
				logger.Log(System.Diagnostics.TraceLevel.Verbose, ex, "SetStdViewFlag");
			}
		}

		/// <summary>
		/// Initialize a Context Menu list of the NotificationIcon  control
		/// </summary>
		private void InitContextMenuNotification()
		{
			if (this.guiAdapter.MenuItems == null)
				return;
			if (notificationIcon != null)
			{
				ContextMenuNotification = notificationIcon.ContextMenuStrip;
			}
			IService service = serviceManager.GetPreferredService();
			// Any Connect item is relabeled Disconnect at start-up only when the preferred service
			// is connected (LOGGED_IN or LOGOUT, as in UpdateNotificationMenu).
			if (service == null || (service.State != State.LOGGED_IN && service.State != State.LOGOUT))
				return;
			// Assumes ContextMenuNotification is already set; if notificationIcon was null this
			// throws a NullReferenceException, which the constructor does not catch.
			foreach (ToolStripMenuItem element in ContextMenuNotification.Items)
			{
				if (element.Text == Strings.Connect)
				{
					element.Text = Strings.Disconnect;
				}
			}
		}

		/// <summary>
		/// Function for destroying the tray notification.
		/// </summary>
		internal void RemoveNotification()
		{
			using (var tracer = new Galrotro.LogEngine.Tracer())
			{
				// err accumulates the step names reached, so the logged message shows which
				// teardown call failed.
				string err = "RemoveNotification ";
				try
				{
					if (overlayAdapter != null)
					{
						err += "RemoveNotification ";
						overlayAdapter.RemoveNotification();
						err += "CloseNotificationArea ";
						overlayAdapter.CloseNotificationArea();
						err += "RemoveAttachments ";
						overlayAdapter.RemoveAttachments();
					}
				}
				catch (Exception ex)
				{
					tracer.WriteErrorLine(err + ex.Message);
				}
			}
		}

		/// <summary>
		/// Updates the connection time.
		/// </summary>
		private void UpdateConnectionTime()
		{
			try
			{
				if (overlayAdapter == null)
				{
					return;
				}

				if (serviceManager == null)
				{
					return;
				}

				IService service = serviceManager.GetPreferredService();
				if (service == null)
				{
					return;
				}

				try
				{

					overlayAdapter.UpdateConnectionTime(service);

					// Only a state change triggers a full notification update; the connection time
					// is refreshed on every one-second tick.
					if (lastState != service.State)
					{
						UpdateNotification();
					}
				}
				catch (Exception e)
				{
					logger.Log(System.Diagnostics.TraceLevel.Error, e);
				}
			}
			catch (Exception ex)
			{
				logger.Log(System.Diagnostics.TraceLevel.Error, ex);
			}
		}

		/// <summary>
		/// Update any information Tray icon.
		/// </summary>
		internal void UpdateNotification()
		{
			if (serviceManager == null)
			{
				return;
			}

			if (overlayAdapter == null)
			{
				return;
			}

			IService service = serviceManager.GetPreferredService();
			if (service == null)
			{
				return;
			}

			try
			{
				// While the service stays in ERROR the adapter is not updated again; a change
				// away from ERROR is passed on to the adapter.
				if (lastState != State.ERROR || service.State != State.ERROR)
				{
					overlayAdapter.UpdateNotification(service);
				}

				if (lastState != service.State)
				{
					lastState = service.State;
				}
			}
			catch (Exception e)
			{
				logger.Log(System.Diagnostics.TraceLevel.Error, e);
			}
		}

		/// <summary>
		/// Set the icon for no connection in chedulded
		/// </summary>
		internal void SetUiNoServiceAvailable()
		{
			if (overlayAdapter != null)
			{
				SetNotification();

				overlayAdapter.SetNoConnectionAvailable();
			}
		}

		/// <summary>
		/// Adiy the connection menu to allow any connect or disconnect services
		/// </summary>
		/// <param name="connectionState"></param>
		internal void UpdateNotificationMenu(State connectionState)
		{
			if ((notificationIcon == null) || (notificationIcon.ContextMenuStrip == null))
			{
				return;
			}

			foreach (ToolStripMenuItem element in notificationIcon.ContextMenuStrip.Items)
			{
				if ((element.Text == Strings.Connect) || (element.Text == Strings.Disconnect))
				{
					// LOGOUT is treated like LOGGED_IN, so the item offers Disconnect in both
					// states.
					if ((connectionState == State.LOGOUT) ||
						(connectionState == State.LOGGED_IN))
					{
						element.Text = Strings.Disconnect;
					}
					else
					{
						element.Text = Strings.Connect;
					}

					break; // we have found the item can break the for each loop
				}
			}

			SetNotification();
		}

		/// <summary>
		/// Connects or disconnects from the systray
		/// </summary>
		private void ContextMenuNotificationConnect_Click()
		{
			using (var tracer = new Galrotro.LogEngine.Tracer())
			{
				try
				{
					State connectionState = serviceManager.ConnectFromSystray();

					UpdateNotificationMenu(connectionState);
				}
				catch (Exception ex)
				{
					tracer.WriteErrorLine(ex);
				}
			}
		}

		/// <summary>
		/// Hides the menu 
		/// </summary>
		internal void HideNotificationMenu()
		{
			// Throws a NullReferenceException if called before SetNotification has assigned
			// overlayAdapter.
			overlayAdapter.HideNotificationMenu();
		}

		/// <summary>
		/// Shows the menu
		/// </summary>
		internal void ShowNotificationMenu()
		{
			overlayAdapter.ShowNotificationMenu();
		}

		/// <summary>
		/// Sets the icon displayed in the taskbar
		/// </summary>
		private Icon Icon { get; set; }
	}
}
