using System;
using System.Diagnostics;
using Galrotro.LogEngine;
using QualaliaStartMode = Galrotro.Base.Contracts.L0QualaliaStartMode;
using QualaliaStatus = Galrotro.Platform.QualaliaStatus;

namespace QUALALIA.ApplicationHost.Impl
{
    internal class BackGroundBehaviour
    {
        /// <summary>
        /// A shortcut to the asynchronous core. It's the L2 object of the Galrotro.Core stack.
        /// </summary>
        private readonly Galrotro.Core.Contracts.IL2MobileAsyncCall asyncMobileCore;
        /// <summary>
        /// Main application logger.
        /// </summary>
        private readonly Logger logger;
        /// <summary>
        /// Gui provider.
        /// </summary>
        private readonly GuiInteractor guiInteractor;
        /// <summary>
        /// Main notification area.
        /// </summary>
        private readonly Galrotro.Contracts.Common.INotificationArea overlayAdapter;

        /// <summary>
        /// Initializes a new instance of the <see cref="BackGroundBehaviour"/> class.
        /// </summary>
        /// <param name="asyncMobileCore">The async mobile core.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="guiInteractor">The GUI interactor.</param>
        /// <param name="overlayAdapter">The overlay adapter.</param>
		public BackGroundBehaviour(Galrotro.Core.Contracts.IL2MobileAsyncCall asyncMobileCore, 
                                    Logger logger, GuiInteractor guiInteractor, Galrotro.Contracts.Common.INotificationArea overlayAdapter)
		{
			this.asyncMobileCore = asyncMobileCore;
			this.logger = logger;
			this.guiInteractor = guiInteractor;
			this.overlayAdapter = overlayAdapter;
		}

        /// <summary>
        /// Dismisses the visible part of Qualalia.
        /// </summary>
		private void DismissMISALIA()
		{
			// The status is fetched before the try block so the catch handler can include it in
			// the error log.
			var qualaliaStatus = QualaliaStatus.GetQualaliaStatus();
			try
			{
				// The notification area is optional; when it is null only the main window is
				// hidden.
				if (overlayAdapter != null)
				{
					overlayAdapter.InBackground = true;
					overlayAdapter.Visible = false;
					overlayAdapter.RemoveAttachments();
				}
                // Dismiss the main window
				guiInteractor.MainForm.Hide();
				// Recording the background start mode comes after the window is hidden, so a
				// failure in Hide leaves the mode unchanged.
				qualaliaStatus.StartMode = QualaliaStartMode.StartBackground;

				Galrotro.ReportingManager.ReportingManager.SaveReporting(false);

				Galrotro.DataAccessor.Diagnostic.Log();

                // Write out the error trace
				LoggerProvider.WriteErrorSummaryToDefaultLogFile();
			}
			catch (Exception ex)
			{
				// Any failure while dismissing is logged and swallowed, so BringToBackground still
				// goes on to show the hidden window.
				logger.Log(TraceLevel.Error, ex, "QualaliaStatus: " + qualaliaStatus);
			}
		}

		private void StartVisiblePart()
		{
		}

        /// <summary>
        /// Kicks off peocess of bringing the window to Background.
        /// </summary>
		internal void BringToBackground()
		{
            // hide the main window front end
			DismissMISALIA();

            // show the hidden window front end
            using (var hiddenWindow = new frmHiddenWindow(QualaliaStatus.GetQualaliaStatus()))
            {
			    // Blocks here until the hidden window closes; StartVisiblePart only runs after
			    // that.
			    hiddenWindow.RunModal();
                // The using block disposes the window again on exit, so this explicit call means
                // Dispose runs twice.
                hiddenWindow.Dispose();
            }

			StartVisiblePart();
		}
    }
}
