/*
 * Watches one file and raises FileChanged with its full path once changes to it have been quiet
 * for a second. DoWatchFile stores the path and creates a disarmed timer. It then creates a
 * FileSystemWatcher on the file's directory, filtered to the file's name. Each change notification
 * restarts the timer, and when the timer finally fires, WatchedFileChanged raises FileChanged on a
 * thread-pool thread, so every handler runs off the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Galrotro.Gui.Interfaces.Common;
using Galrotro.LogEngine;

namespace Galrotro.Gui.Model.VsraPushingUpdates
{
    internal sealed class FileWatcher : IFileWatcher
    {
        /// <summary>
        /// Quiet period: notifications at 0, 200 and 500 ms make the timer fire once, at about 1500
        /// ms.
        /// </summary>
        private const int TimeoutMilliseconds = 1000;

        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);
        private FileSystemWatcher fileSystemWatcher;
        private Timer timer;
        private string watchedFile;

        #region Implementation of IFileWatcher

        public event Action<string> FileChanged;
        
        public void DoWatchFile(string fullPath)
        {
            // A null or empty path leaves nothing watched, and FileChanged is never raised.
            if (string.IsNullOrEmpty(fullPath))
            {
                return;
            }

            try
            {
                watchedFile = fullPath;
                var filename = Path.GetFileName(fullPath);
                var directory = Path.GetDirectoryName(fullPath);
                // Created disarmed, before the watcher can notify; each change notification
                // re-arms it, so only the last of a burst fires.
                this.timer = new Timer(WatchedFileChanged, null, Timeout.Infinite, Timeout.Infinite);
                fileSystemWatcher = new FileSystemWatcher(directory, filename)
                                        {
                                            EnableRaisingEvents = true
                                        };

                fileSystemWatcher.Changed += fileSystemWatcher_Changed;
            }
            catch (Exception exception)
            {
                // Failures here, such as a directory that does not exist, are only logged, and the
                // file then goes unwatched.
                logger.Log(System.Diagnostics.TraceLevel.Error, exception);
            }
        }

        public IEnumerable<IVsraAlert> VsraLogs { get; private set; }

        #endregion

        private void fileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            var changedEvents = e.ChangeType;

            bool wasChanged = ((changedEvents & WatcherChangeTypes.Changed) != 0);
            bool wasCreated = ((changedEvents & WatcherChangeTypes.Created) != 0);

            if (!wasChanged && !wasCreated)
            {
                return;
            }

            // A due time of 1000 with an infinite period gives a one-shot countdown that each
            // further notification pushes back.
            timer.Change(TimeoutMilliseconds, Timeout.Infinite);
        }

        private void WatchedFileChanged(object state)
        {
            try
            {
                OnFileChanged(this.watchedFile);
            }
            catch (Exception exception)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, exception);
            }
        }

        private void OnFileChanged(string value)
        {
            var changedEvent = FileChanged;

            if (changedEvent != null)
            {
                changedEvent(value);
            }
        }
    }
}
