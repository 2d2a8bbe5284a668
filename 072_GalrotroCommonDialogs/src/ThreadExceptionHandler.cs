/*
 * Installs last-chance handlers for exceptions on the Windows Forms UI thread and for unhandled
 * exceptions anywhere in the AppDomain. Each handler records the error, shows one message box
 * through ShowThreadExceptionDialog, then ends the process with Environment.Exit. The exit code
 * tells the path: 1 or 3 after the dialog, 2 or 4 when the handler itself failed, and 3 also after
 * a forced restart. A shared busy flag keeps a second exception from opening another box while one
 * is up.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
namespace Galrotro.CommonDialogs
{
	public sealed class ThreadExceptionHandler
	{
		private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.TrayApplication);
		/// <summary>
		/// Read and written from whichever thread raised the exception; true only while the message
		/// box is open.
		/// </summary>
		private static volatile bool threadExceptionHandlerDialogBusy = false;
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", Justification = "Type names are not globally unique.")]
		public static Action ForceMisaliaRestart;
		private ThreadExceptionHandler()
		{
		}
		/// <summary>
		/// SetUnhandledExceptionMode must run before the first window is created, so pass true only
		/// from startup code.
		/// </summary>
		public static void AddLastChanceExceptionHandlers(bool setUnhandledExceptionMode)
		{
			if (setUnhandledExceptionMode)
			{
				Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			}
			Application.ThreadException += new ThreadExceptionEventHandler(ThreadExceptionHandler.ApplicationThreadException);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(ThreadExceptionHandler.AppDomainUnhandledThreadException);
		}
		private static void ApplicationThreadException(object sender, ThreadExceptionEventArgs args)
		{
			try
			{
				// Win32 errors from Graphics.CopyFromScreen are matched by text in the exception
				// string. When a restart delegate is set, the process restarts and exits with 3
				// instead of showing the dialog.
				if (args.Exception is Win32Exception && args.Exception.ToString().Contains("System.Drawing.Graphics.CopyFromScreen"))
				{
					// Any failure while logging or restarting is swallowed, so control still
					// reaches the dialog below.
					try
					{

						string text = "ThreadExceptionHandler: Known exception caught.";
						ThreadExceptionHandler.logger.Log(TraceLevel.Warning, args.Exception, text);
						ThreadExceptionHandler.logger.Log(TraceLevel.Warning, Diagnostic.ApplicationInformation(false));
						EventLogHandler.Write(text, true, EventLogEntryType.Warning);
						if (ThreadExceptionHandler.ForceMisaliaRestart != null)
						{
							text = "ThreadExceptionHandler: Force restarting MISALIA";
							EventLogHandler.Write(text, true, EventLogEntryType.Error);
							ThreadExceptionHandler.logger.Log(TraceLevel.Warning, text);
							ThreadExceptionHandler.ForceMisaliaRestart();
							Environment.Exit(3);
						}
					}
					catch
					{
					}
				}
				ThreadExceptionHandler.ShowThreadExceptionDialog(args.Exception, "Unhandled application error");
				Environment.Exit(1);
			}
			catch (Exception e)
			{
				ThreadExceptionHandler.logger.Log(TraceLevel.Error, e);
				Environment.Exit(2);
			}
		}
		private static void AppDomainUnhandledThreadException(object sender, UnhandledExceptionEventArgs args)
		{
			try
			{
				ThreadExceptionHandler.ShowThreadExceptionDialog((Exception)args.ExceptionObject, "Unhandled Thread Exception");
				Environment.Exit(3);
			}
			catch (Exception e)
			{
				ThreadExceptionHandler.logger.Log(TraceLevel.Error, e);
				Environment.Exit(4);
			}
		}
		/// <summary>
		/// Writes caller, message, type, stack trace and busy flag to the event log before checking
		/// the flag, so every exception is recorded even when no box is shown. A nested call
		/// returns Ignore, and a failure inside returns Abort.
		/// </summary>
		private static DialogResult ShowThreadExceptionDialog(Exception ex, string caller)
		{
			try
			{
				string message = string.Format("{0}:{1}\n{2}\nStack Trace:\n{3}\nBusy={4}", new object[]
				{
					caller,
					ex.Message,
					ex.GetType(),
					ex.StackTrace,
					ThreadExceptionHandler.threadExceptionHandlerDialogBusy
				});
				EventLogHandler.Write(message, true, EventLogEntryType.Error);
				ThreadExceptionHandler.logger.Log(TraceLevel.Error, Diagnostic.ApplicationInformation(false));
				if (ThreadExceptionHandler.threadExceptionHandlerDialogBusy)
				{
					return DialogResult.Ignore;
				}
	            ThreadExceptionHandler.threadExceptionHandlerDialogBusy = true;
	            DialogResult result = MessageBox.Show("An application error has ocurred.\r\nPlease contact Support at your mobile network operator." + Environment.NewLine + ex.Message, CommonStrings.DefaultDisplayNameMainApplication, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				ThreadExceptionHandler.threadExceptionHandlerDialogBusy = false;
				return result;
			}
			catch (Exception e)
			{
				ThreadExceptionHandler.logger.Log(TraceLevel.Error, e);
				return DialogResult.Abort;
			}
		}
	}
}
