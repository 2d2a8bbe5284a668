using System.Threading;
using Galrotro.Core.Contracts;
using Galrotro.CommonDialogs;
using Galrotro.CommonDialogs.Notifications;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace Galrotro.Model.SecondaryWindows
{
	using System;

	/// <summary>
	/// Modal progressbar.
	/// </summary>
	internal class ModalProgressbar : frmProgressMessage
	{
		/// <summary>
		/// Gets the return value.
		/// </summary>
		internal L2ImsiSwitchResult RetValue { get; private set; }
		/// <summary>
		/// Mobile core.
		/// </summary>
		private readonly IL2MobileCore mobileCore;
		/// <summary>
		/// Current thread to do the job inside.
		/// </summary>
		private Thread currentThread;
		/// <summary>
		/// Determines if roaming should be set or not.
		/// </summary>
		private bool roam;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="title">Title of the dialog.</param>
		/// <param name="description">Description inside the dialog.</param>
		/// <param name="progressBarText">Text displayed inside the progressbar.</param>
		/// <param name="min">Minimum value inside the progressbar.</param>
		/// <param name="max">Maximum value inside the progressbar.</param>
		/// <param name="mobileCore">Mobile core.</param>
		internal ModalProgressbar(string title, string description, string progressBarText, int min, int max,
								  IL2MobileCore mobileCore)
			: base(new ProgressBarCreationParams(title, description, progressBarText, min, max, 3000, false))
		{
			this.mobileCore = mobileCore;
		}

		/// <summary>
		/// Shows the progress bar. This call is blocking.
		/// </summary>
		/// <param name="newRoam">Determines if we want to set the imsi to roam or not</param>
		internal void ShowProgressbar(bool newRoam)
		{
			using (Tracer tracer = new Tracer())
			{
				try
				{
					// Stored before the worker thread starts, so Run reads the value chosen for
					// this call.
					roam = newRoam;

					//Setup thread
					currentThread = new Thread(Run)
										{
											Name = "SIR ",
											IsBackground = true,
											CurrentCulture = Thread.CurrentThread.CurrentCulture,
											CurrentUICulture = Thread.CurrentThread.CurrentUICulture
										};
					// The thread starts before ShowDialog, so if the switch finishes quickly, the
					// close request is posted before the window exists. It relies on the sync
					// context running it once the dialog's message loop starts.
					currentThread.Start();
					
					//Show progressbar GUI
					ShowDialog();
				}
				catch (Exception ex)
				{
					tracer.WriteErrorLine(ex.ToString());
				}
			}
		}

		/// <summary>
		/// Close the progress bar window.
		/// </summary>
		private void CancelProgressbarWindow()
		{
			SendOrPostCallback method = (param) =>
			                            {
			                            	using (Tracer tracer = new Tracer())
			                            	{
			                            		try
			                            		{
			                            			Cancel(ProgressClosingReason.Completed);
			                            		}
			                            		catch (Exception ex)
			                            		{
			                            			tracer.WriteErrorLine(ex.ToString());
			                            		}
			                            	}
			                            };
			// Cancel touches the form, so it is posted to the UI thread instead of being called
			// from the worker.
			SyncContext.Post(method, null);
		}

		/// <summary>
		/// Sets the imsi in the thread.
		/// </summary>
		private void Run()
		{
			using (Tracer tracer = new Tracer("SwitchImsi"))
			{
				try
				{
					// Set first so that a thrown exception leaves ErrorUnknown rather than the
					// result of an earlier call.
					RetValue = L2ImsiSwitchResult.ErrorUnknown;

					var imsi = roam ? ImsiType.Roaming : ImsiType.Home;

					// Blocks this background thread until the switch finishes, while the modal
					// dialog keeps the UI responsive.
					RetValue = mobileCore.SwitchImsi(imsi);
				}
				catch (Exception ex)
				{
					tracer.WriteErrorLine(ex);
				}
				finally
				{
					// Runs on success and on failure, so the dialog always closes and
					// ShowProgressbar returns.
					try
					{
						//As we get here before we close progressbar,
						//we should disable cancel button.
						SetDisableCancel(false);
						
						//Close progressbar window.
						CancelProgressbarWindow();

						tracer.WriteTraceLine("---> CancelProgressbarWindow");
					}
					catch (Exception ex)
					{
						tracer.WriteErrorLine(ex);
					}
				}
			}
		}
	}
}
