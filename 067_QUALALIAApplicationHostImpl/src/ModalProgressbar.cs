/*
 * Shows a modal progress dialog while a background thread switches the IMSI between home and
 * roaming through the mobile core. ShowProgressbar stores the flag, starts the thread and then
 * blocks in ShowDialog. Run stores the outcome in RetValue and in its finally block posts a Cancel
 * to the dialog's sync context, so ShowDialog returns, and the caller can then read RetValue.
 */
using System;
using System.Threading;
using Galrotro.CommonDialogs; 
using Galrotro.CommonDialogs.Notifications;
using Galrotro.Core.Contracts;
using Galrotro.Core.Remoting;
using Galrotro.Data;
using Galrotro.Data.RemoteInterfaces;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Resources;
using Galrotro.Resources.Utilities;

namespace QUALALIA.ApplicationHost.Impl
{
	internal class ModalProgressbar : frmProgressMessage
	{
		private readonly IL2MobileCore mobileCore;
		private Thread currentThread;
        private bool roam;

        /// <summary>
        /// Stays Failed if SwitchImsi throws, because Run sets it to Failed before the call.
        /// </summary>
        internal L2ImsiSwitchResult RetValue { get; private set; }

        internal ModalProgressbar(string title, string description, string progressBarText, int min, int max, IL2MobileCore mobileCore)
			: base(new ProgressBarCreationParams(title, description, progressBarText, min, max, 3000, false))
		{
			this.mobileCore = mobileCore;
		}

		internal void ShowProgressbar(bool newRoam)
		{
			using (Tracer tracer = new Tracer())
			{
				try
				{

                    // Set before the thread starts, since Run reads it.
                    roam = newRoam;

					currentThread = new Thread(Run)
					{
						Name = "SIR ",
						IsBackground = true,
						CurrentCulture = Thread.CurrentThread.CurrentCulture,
						CurrentUICulture = Thread.CurrentThread.CurrentUICulture
					};
					currentThread.Start();
					ShowDialog();
				}
				catch (Exception ex)
				{
					tracer.WriteErrorLine(ex.ToString());
				}
			}
		}

		private void CancelProgressbarWindow()
		{
			void UiAction(object o)
			{
				using (Tracer tracer = new Tracer())
				{
					try
					{
                        Cancel(ProgressClosingReason.ReasonWanConnectionFinished);
					}
					catch (Exception ex)
					{
						tracer.WriteErrorLine(ex.ToString());
					}
				}
			}

            // CancelProgressbarWindow is called from the worker thread, so the close is posted to
            // the dialog's synchronization context.
            SyncContext.Post(UiAction, null);
		}

		private void Run()
		{
			using (Tracer tracer = new Tracer("SwitchImsi"))
			{
				try
				{
                    RetValue = L2ImsiSwitchResult.Failed;
                    ImsiType type = roam ? ImsiType.Roam : ImsiType.Home;

					RetValue = mobileCore.SwitchImsi(type);
				}
				catch (Exception ex)
				{
					tracer.WriteErrorLine(ex);
				}
				finally
				{
					// always try to close the progress bar
					try
					{
						// Cancel is re-enabled before the close request is posted.
						SetDisableCancel(false);
						CancelProgressbarWindow();
						tracer.WriteTraceLine("---> CancelProgressbarWindow");
					}
					catch(Exception ex)
						{
							tracer.WriteErrorLine(ex);
						}
					}
			}
		}
	}
}
