/*
 * Shows and closes one static splash screen during start-up, timing both events in the default
 * log. Show creates the form fully transparent, processes pending window messages, then makes it
 * opaque, and on a first run forces a repaint. Close closes the form and, once a GUI adapter has
 * been assigned, hands its main form to DisplayMessages as the owner handle used by later message
 * boxes and the SMS popup. Because the state is static, a second Show replaces the tracked form.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl
{
    public static class Splasher
    {
        static readonly private Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Application);
        static Galrotro.CommonDialogs.SplashScreen splashForm;
        static DateTime splashStarted;

        /// <summary>
        /// Only this assembly can set it and only this class can read it; it must be assigned
        /// before Close for the main form to be passed on.
        /// </summary>
        internal static IGuiAdapter GuiAdapter
        {
            private get;
            set;
        }

        #region public methods
        public static void Show(bool firstRun)
        {
            try
            {
                splashStarted = DateTime.Now;
                logger.Log(TraceLevel.Info, "Splasher(DisplayMode)");


                LoggerProvider.WriteElapsedTimeToDefaultLogFile("Splash is open");
                splashForm = new Galrotro.CommonDialogs.SplashScreen(firstRun);
                splashForm.Opacity = 0.0;
                splashForm.Show();
                System.Windows.Forms.Application.DoEvents();
                splashForm.Opacity = 1.0;

                // Only on a first run is the splash repainted right after it appears.
                if (firstRun)
                    Refresh();
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception, "Splasher(DisplayMode)");
            }
        }

        public static void Close()
        {
            logger.Log(TraceLevel.Verbose, "Splasher: Try Close");
            // Returns early when the splash was never shown or is already closed, in which case
            // the main handle is not assigned either.
            if (splashForm == null) return;

            try
            {
                logger.Log(TraceLevel.Info, "Splasher(Close)");
                splashForm.Close();
            }
            catch (Exception) { }
            // The reference is dropped even if Close threw, so a later Close or Refresh returns
            // early.
            splashForm = null;
            LoggerProvider.WriteElapsedTimeToDefaultLogFile("Splash is closed");

            if (GuiAdapter != null)
            {
                DisplayMessages.MainHandle = GuiAdapter.MainForm;
            }
        }
        #endregion

        #region methods
        static private void Refresh()
        {
            logger.Log(TraceLevel.Verbose, "Splasher: Try Refresh");

            if (splashForm == null) return;

            try
            {
                logger.Log(TraceLevel.Verbose, "Splasher(Refresh)");
                splashForm.Refresh();
            }
            catch (Exception) { }

        }
        #endregion
    }
}
