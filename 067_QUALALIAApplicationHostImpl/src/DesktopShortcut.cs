/*
 * Writes an Internet shortcut (.url) file to the current user's desktop folder. Initialize must
 * run first: it creates the single shared instance, which resolves the desktop path once and
 * records whether that worked. Until then, CreateOrUpdate does nothing. Each call rewrites the
 * file for the given name, so a repeated call updates the existing shortcut instead of adding
 * another. Failures are logged, not thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl
{
    internal class DesktopShortcut
    {
        private const string linkNameTemplate = "{0}.url";
        private static readonly Logger myLogger = Logger.GetLogger(CommonStrings.GuiLoggerName, CommonStrings.GuiLoggerId);
        private static DesktopShortcut desktopShortcut = null;
        private readonly string desktopDir;
        private readonly bool ready;

        public static void Initialize()
        {
            if (desktopShortcut == null)
            {
                desktopShortcut = new DesktopShortcut();
            }
        }

        private DesktopShortcut()
        {
            try
            {
                desktopDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
                // Makes the stored directory end in a backslash, e.g. a path ending in Desktop
                // becomes one ending in Desktop\.
                if (!desktopDir.EndsWith("\\"))
                {
                    desktopDir += "\\";
                }

                // Create checks this flag, so a failed path lookup turns every later call into a
                // no-op.
                ready = true;
            }
            catch (Exception ex)
            {
                myLogger.Log(TraceLevel.Error, ex);
                ready = false;
            }
        }

        /// <summary>
        /// Silently ignored if Initialize was never called.
        /// </summary>
        public static void CreateOrUpdate(string name, string icon, string url)
        {
            if (desktopShortcut != null)
            {
                desktopShortcut.Create(name, icon, url);
            }
        }

        private void Create(string name, string icon, string url)
        {
            try
            {
                if (!ready)
                {
                    return;
                }

                // For example, name "Portal" gives "Portal.url" in the desktop folder.
                string linkName = String.Format(linkNameTemplate, name);
                string fullLink = Path.Combine(desktopDir, linkName);

                // A StreamWriter opened on a path overwrites any existing file, which is what lets
                // this method update as well as create.
                using (StreamWriter sr = new StreamWriter(fullLink))
                {
                    sr.WriteLine("[InternetShortcut]");
                    sr.WriteLine("URL=" + url);
                    sr.WriteLine("Description=" + name);
                    sr.WriteLine("IconIndex=0");
                    sr.WriteLine("IconFile=" + icon);
                    sr.Flush();
                }
            }
            catch (Exception ex)
            {
                myLogger.Log(TraceLevel.Error, ex);
            }
        }
    }
}
