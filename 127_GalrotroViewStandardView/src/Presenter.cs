/*
 * Connects a standard view to its presenter logic: when the view raises notifications, the
 * presenter subscribes to them, and when the view accepts plugins, it passes in the content of
 * each configured plugin.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Gui.Interfaces.View;
using Galrotro.LogEngine;

namespace Galrotro.View.StandardView
{
	/// <summary>
	/// IStandardView's Presenter handling the controll.
	/// </summary>
	internal sealed class Presenter
	{
		private readonly IStandardView view;
		private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.SmartCard, "StV Prs");

		public Presenter(IStandardView view, IEnumerable<IViewPlugin> plugins)
		{
			if (view == null)
				throw new ArgumentNullException("view");

			this.view = view;
			var notificationsModel = this.view as IStandardViewNotification;
			if (notificationsModel != null)
			{
				notificationsModel.SendNotification += this.OnSwitch;
			}

			var viewWithPlugins = view as IStandardViewPlugin;
			// Views without plugin support stop here, so the plugins sequence is enumerated only
			// for plugin-capable views.
			if (viewWithPlugins == null) return;

			foreach (var plugin in plugins)
			{
				if (!plugin.IsConfigured()) continue;
				viewWithPlugins.AddPlugin(plugin.Content);
			}
		}

		private void OnSwitch()
		{
			logger.Log(TraceLevel.Verbose, "OnSwitch: Enter.");
		}
	}
}
