/*
 * Shows two checkboxes for a device's power options, one to switch it on after start and one to
 * switch it off before exit, each paired with a text label in the designer's table panel. The
 * constructor builds these rows once. UpdateGuiElements later copies a power-options object into
 * the checkboxes and then attaches the change handlers. From then on, a user click raises
 * EnableAfterStartOptionShouldBeSet or DisableBeforeExitOptionShouldBeSet with the new checked
 * state.
 */
#region

using System;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Resources;

#endregion

namespace Galrotro.View.SecondaryWindows
{
	internal partial class DeviceSettingsPowerMgmPage : UserControl
	{
		internal event Action<bool> EnableAfterStartOptionShouldBeSet;
		internal event Action<bool> DisableBeforeExitOptionShouldBeSet;

		private void InitResources()
		{
			AddItem(chkEnableSoftware, Strings.StrEnableOnStart);
			AddItem(chkDisableSoftware, Strings.StrDisableOnExit);
		}

		private void SelectConnection(bool enabledAfterStart,
									  bool disabledBeforeExit)
		{
			chkEnableSoftware.Checked = enabledAfterStart;
			chkDisableSoftware.Checked = disabledBeforeExit;
		}
		
		/// <summary>
		/// The control's own text is cleared so the label in column 2 carries it. RowCount is
		/// raised first and the new count is used as the row index, so each call places its row
		/// below the rows added before it.
		/// </summary>
		protected void AddItem(Control control, string text)
		{
			control.Text = string.Empty;
			control.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			FlowIntegrationPanel.RowCount += 1;
			FlowIntegrationPanel.RowStyles.Add(new RowStyle());
			FlowIntegrationPanel.Controls.Add(control, 1, FlowIntegrationPanel.RowCount);
			FlowIntegrationPanel.Controls.Add(Content(text), 2, FlowIntegrationPanel.RowCount);
		}

		protected void AddSpace()
		{
			FlowIntegrationPanel.RowCount += 1;
			FlowIntegrationPanel.RowStyles.Add(new RowStyle());
			Label space = Content(string.Empty);
			space.Margin = new Padding(0);
			FlowIntegrationPanel.Controls.Add(space, 2, FlowIntegrationPanel.RowCount);
		}

		/// <summary>
		/// The bottom margin of 12 keeps successive rows apart.
		/// </summary>
		private Label Content(string text)
		{
			return new Label
			{
				AutoSize = true,
				Text = text,
				Margin = new Padding(0, 2, 0, +12),
				Dock = DockStyle.Fill,
				Anchor = AnchorStyles.Left
			};
		}
				 
		/// <summary>
		/// A null powerOptions unchecks both boxes. The handlers are detached while Checked is set
		/// so that this update does not echo back through the events. They are attached here for
		/// the first time, because the constructor never subscribes them.
		/// </summary>
		internal void UpdateGuiElements(IL2MobileDevicePowerOptions powerOptions)
		{
			bool enabledAfterStart = false;
			bool disabledBeforeExit = false;

			if (powerOptions != null)
			{
				enabledAfterStart = powerOptions.DeviceIsEnabledAfterStart;
				disabledBeforeExit = powerOptions.DeviceIsDisabledBeforeExit;
			}
			chkEnableSoftware.CheckedChanged -= OnEnabledCheckedChanged;
			chkDisableSoftware.CheckedChanged -= OnDisabledCheckedChanged;
			SelectConnection(enabledAfterStart, disabledBeforeExit);

			chkEnableSoftware.CheckedChanged += OnEnabledCheckedChanged;
			chkDisableSoftware.CheckedChanged += OnDisabledCheckedChanged;
		}

		/// <summary>
		/// Detaching the handler during the raise keeps a subscriber that sets this checkbox from
		/// re-entering it.
		/// </summary>
		private void OnEnabledCheckedChanged(object sender, EventArgs args)
		{
			chkEnableSoftware.CheckedChanged -= OnEnabledCheckedChanged;

			bool enableAfterStart = chkEnableSoftware.Checked;
			if (EnableAfterStartOptionShouldBeSet != null)
			{
				EnableAfterStartOptionShouldBeSet(enableAfterStart);
			}
			chkEnableSoftware.CheckedChanged += OnEnabledCheckedChanged;
		}

		private void OnDisabledCheckedChanged(object sender, EventArgs args)
		{
			chkDisableSoftware.CheckedChanged -= OnDisabledCheckedChanged;

			bool disableBeforeExit = chkDisableSoftware.Checked;
			if (DisableBeforeExitOptionShouldBeSet != null)
			{
				DisableBeforeExitOptionShouldBeSet(disableBeforeExit);
			}
			chkDisableSoftware.CheckedChanged += OnDisabledCheckedChanged;
		}

		/// <summary>
		/// InitializeComponent must run first because InitResources uses the checkboxes and the
		/// panel that it creates.
		/// </summary>
		private DeviceSettingsPowerMgmPage(bool enabledAfterStart,
										   bool disabledBeforeExit)
		{
			InitializeComponent();
			InitResources();

			SelectConnection(enabledAfterStart, disabledBeforeExit);
		}

		internal DeviceSettingsPowerMgmPage() : this(false, false)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) components.Dispose();
			base.Dispose(disposing);
		}
	}
}
