/*
 * Shows either one control per usage or an embedded web browser in a top-down white panel, and
 * each switch clears the previous child controls. ShowUsages rebuilds the usage-to-control map. It
 * selects automatically when there is exactly one usage. Clicks flow through UsageSelected into
 * OnSelectedUsageChanged, which keeps at most one control selected and raises
 * SelectedUsageChanged. Mobile controls forward their online-bill request as ShowOnlineBill.
 * Update and RequestResetConfirmation re-run themselves on the UI thread through Invoke when
 * called from another thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.Data;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Usage
{
	internal sealed class View: FlowLayoutPanel, IUsageView, IView, IMinimumWidthRequired
	{
		private readonly IDisplayResolution displayDimensions;
		/// <summary>
		/// Null until the first ShowUsages call; each call replaces it with a new map keyed by
		/// usage.
		/// </summary>
		private Dictionary<IUsage, UsageControl> usageControls;
		private WebBrowser browser;
		private static readonly UserInterfaceLog logger = UserInterfaceLog.GetLogger();
		private int minWidth;
		public View(IDisplayResolution displayResolutionProvider)
		{
			displayDimensions = displayResolutionProvider;
			minWidth = 0;

			InitializeComponent();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			AutoSize = true;
			WrapContents = false;
			FlowDirection = FlowDirection.TopDown;
			BackColor = Color.White;
			Dock = DockStyle.Fill;
			ResumeLayout();
		}

		public void SetMinimumWidth(int width)
		{
			if (usageControls != null)
			{
				foreach (var c in usageControls)
				{
					// The control's horizontal margins are subtracted so control plus margins
					// matches the width, e.g. width 600 with margins 3 and 3 gives 594. A height
					// of 0 leaves height unconstrained.
					c.Value.MinimumSize = new Size(width - c.Value.Margin.Size.Width, 0);
				}
			}
			else if (browser != null)
			{
				MinimumSize = new Size(width - Margin.Size.Width, 400);
			}

			// Stored so a browser created later by ShowUrl can size itself from it.
			minWidth = width;
		}

		public event EventHandler<UsageEventArgs> SelectedUsageChanged;
		public event EventHandler<UsageEventArgs> ShowOnlineBill;

		public IUsage SelectedUsage { get; private set; }

		public void ShowUrl(string url)
		{
			if (url == null)
			{
				return;
			}
			Controls.Clear();
			// The old browser is unhooked from SizeChanged before disposal so the handler never
			// resizes a disposed instance.
			if (browser != null)
			{
				SizeChanged -= View_SizeChanged;
				browser.Dispose();
				browser = null;
			}

			if (browser == null)
			{

				Size = new Size(Size.Width, Size.Height + 40);
				browser = new WebBrowser();
				SizeChanged += View_SizeChanged;
			}

			try
			{
				browser.Url = new Uri(url);
				// Falls back to 605 pixels wide when SetMinimumWidth has not supplied a width.
				browser.MinimumSize = new Size(minWidth != 0 ? minWidth : 605, 400);

				browser.ScrollBarsEnabled = false;
				browser.ScriptErrorsSuppressed = true;

				browser.AllowWebBrowserDrop = false;
				browser.WebBrowserShortcutsEnabled = false;

				Controls.Add(browser);
			}
			catch (UriFormatException)
			{
				// A url that Uri cannot parse shows a red multiline message in place of the
				// browser.
				var wrongurlLabel = new TextBox
				{
					ForeColor = Color.Red,
					Dock = DockStyle.None,
					Multiline = true,
					Size = new Size(minWidth != 0 ? minWidth : 605, 100),
					Text = string.Format("Wrong Url format, can't show in browser: {0}", url)
				};
				Controls.Add(wrongurlLabel);
			}

			MinimumSize = new Size(minWidth - Margin.Size.Width, 400);
		}

		private void View_SizeChanged(object sender, EventArgs e)
		{
			// Keeps the browser filling the panel minus its margins whenever the panel resizes.
			browser.Size = Size - Margin.Size;
		}

		public void ShowUsages(IEnumerable<IUsage> usages)
		{
			usageControls = new Dictionary<IUsage, UsageControl>();

			UsageControl newUc = null;
			Controls.Clear();
			foreach (var usage in usages)
			{
				newUc = Add(usage);
			}

			// A single usage is selected without a click, which also raises SelectedUsageChanged.
			if (usageControls.Count == 1 && newUc != null)
			{
				OnSelectedUsageChanged(newUc);
			}
			Init();
		}

		private void OnSelectedUsageChanged(UsageControl uc)
		{

			// Clicking the already selected control toggles it off; SelectedUsage keeps its
			// previous value in that case.
			if (uc.Selected)
			{
				logger.Log(TraceLevel.Verbose, "Deselected current usage control {0}", uc.Usage);
				uc.Selected = false;
			}
			else
			{
				foreach (var ucPair in usageControls)
				{
					if (ucPair.Value != uc && ucPair.Value.Selected)
					{
						ucPair.Value.Selected = false;
					}
				}
				uc.Selected = true;
				SelectedUsage = uc.Usage;
				logger.Log(TraceLevel.Verbose, "Selected usage control {0}", uc.Usage);
			}

			if (SelectedUsageChanged != null)
			{
				// Listeners get null as the usage when the click deselected.
				SelectedUsageChanged(this, uc.Selected ? new UsageEventArgs(uc.Usage) : new UsageEventArgs(null));
			}
		}

		private UsageControl Add(IUsage usage)
		{
			// Mobile connections get a MobileUsageControl, the only kind whose online-bill event
			// is forwarded below.
			var uc = usage.ConnectionType == ServiceType.Mobile ?
				new MobileUsageControl(usage, displayDimensions.GuiScaleFactor) :
				new UsageControl(usage, displayDimensions.GuiScaleFactor);
			usageControls.Add(usage, uc);
			Height += uc.Height;
			uc.LeftMouseButtonClick += UsageSelected;

			if (uc is MobileUsageControl)
			{
				((MobileUsageControl)uc).OnlineBillSelected += OnlineBillSelected;
			}

			// The map entry added above must exist first, because Update looks the control up by
			// usage.
			Update(usage);

			Controls.Add(uc);


			return uc;
		}

		private void OnlineBillSelected(object sender, UsageEventArgs ue)
		{
			if (ShowOnlineBill != null)
			{
				ShowOnlineBill(this, ue);
			}
		}

		private void UsageSelected(object sender, EventArgs e)
		{
			var newUc = (UsageControl)sender;
			OnSelectedUsageChanged(newUc);
		}

		public void Update(IUsage usage)
		{
			// Invoke blocks until the UI thread has run this same method with the same argument.
			if (InvokeRequired)
			{
				var del = new SynchronizationDelegate<IUsage>(Update);
				Invoke(del, usage);
			}
			else
			{
				// Usages without a control are logged and ignored.
				if (!usageControls.ContainsKey(usage))
				{
					logger.Log(TraceLevel.Error, "No usage control existing for usage: {0}", usage);
					return;
				}
				usageControls[usage].UpdateContent(usage);
			}
		}

		public void RequestResetConfirmation(CancelEventArgs ce)
		{
			if (InvokeRequired)
			{
				var del = new SynchronizationDelegate<CancelEventArgs>(RequestResetConfirmation);
				Invoke(del, ce);
			}
			else
			{
				// Cancel is set when the user answers no to the delete question.
				ce.Cancel = !(DisplayMessages.DisplayQuestion(Strings.UsagePrefDeleteSessionMess));
				logger.Log(TraceLevel.Info, "User asked to reset usage data={0}", !ce.Cancel);
			}
		}

		public void Init()
		{
			Refresh();
		}

		bool IView.Visible
		{
			get { return Visible; }
			set { Visible = value; }
		}

		bool IView.Enabled
		{
			get { return Enabled; }
			set { Enabled = value; }
		}
	}

}
