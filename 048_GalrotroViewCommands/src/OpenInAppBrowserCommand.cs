/*
 * Opens URLs in a single in-app browser window that runs on its own STA thread. The first Execute
 * creates that thread and window and waits for the window to exist. Later calls only set the URL
 * on the view model the window was built with. When the window reports it closed, the handler
 * clears the field, so the next Execute builds a new one.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;

namespace Galrotro.View.Commands
{
    using Galrotro.Gui.Interfaces.Presenter;

    internal class OpenInAppBrowserCommand : ICommand
    {
        private readonly UserInterfaceLog logger;
        private readonly IInAppBrowserWindowViewModel viewModel;
        private readonly IManagedToolTipLogicModel managedToolTip;

        /// <summary>
        /// Client UI InAppBrowserWindow.  Left as null unless user clicks an appropriate link.
        /// </summary>
        private IInAppBrowserWindow inAppBrowserWindow;

        internal OpenInAppBrowserCommand(IInAppBrowserWindowViewModel viewModel, IManagedToolTipLogicModel managedToolTip)
        {
            this.logger = UserInterfaceLog.GetLogger();

            this.viewModel = viewModel;
            this.managedToolTip = managedToolTip;
        }

        #region Implementation of ICommand

        public void Execute(params object[] tag)
        {
            try
            {
                // A non-string first element gives a null URL; an empty tag array throws and is
                // logged by the outer catch.
                string url = tag[0] as string;

                if (this.inAppBrowserWindow == null)
                {
                    // Signalled once the window object exists and its close handler is attached,
                    // so Execute can wait for the field to be set.
                    var creationMutex = new ManualResetEvent(false);

                    var thread = new Thread(() =>
                    {
                        try
                        {
                            this.inAppBrowserWindow = new InAppBrowserWindow(viewModel, managedToolTip);
                            this.inAppBrowserWindow.BrowserClosed += inAppBrowserWindow_BrowserClosed;
                            creationMutex.Set();
                            this.inAppBrowserWindow.ShowBrowser();

                            // Keeps this thread alive until the close handler sets the field back
                            // to null.
                            SpinWait.SpinUntil(() => this.inAppBrowserWindow == null);
                        }
                        catch (Exception ex)
                        {
                            logger.Log(TraceLevel.Error, ex, "Error while creating browser window.");
                        }
                    });
                    thread.Name = "WEBUI";
                    // Windows Forms windows and browser controls need a single-threaded apartment.
                    // As a background thread it does not keep the process running at exit.
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.IsBackground = true;
                    thread.Start();

                    // Waits at most 5000 ms; on timeout it only logs and still sets the URL.
                    if (!creationMutex.WaitOne(5000))
                    {
                        logger.Log(TraceLevel.Warning, "Mutex was not signaled in time.");
                    }
                }
                                
                viewModel.Url = url;             
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "Unable to open url in browser window.");
            }
        }

        private void inAppBrowserWindow_BrowserClosed()
        {
            this.inAppBrowserWindow.BrowserClosed -= inAppBrowserWindow_BrowserClosed;
            this.inAppBrowserWindow.DisposeBrowser();
            this.inAppBrowserWindow = null;
            GC.Collect();
        }
        #endregion
    }
}
