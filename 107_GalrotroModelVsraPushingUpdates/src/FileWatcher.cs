/*
 * Watches one file and turns bursts of file-system change notifications into a single FileChanged
 * event carrying the watched path. DoWatchFile sets up a FileSystemWatcher on the file's
 * directory, filtered to the file's name. Each change event re-arms a one-shot timer, and when the
 * timer finally fires, WatchedFileChanged raises FileChanged. That event is raised on a
 * thread-pool thread, so subscribers run off the thread that called DoWatchFile.
 */
namespace Galrotro.Model.VsraPushingUpdates {
    using System;
    using System.Collections.Generic;

    using System.Diagnostics;
    using System.IO;
    using System.Threading;

    using Galrotro.Contracts.Model;
    using Galrotro.Data;
    using Galrotro.LogEngine;

    internal sealed class FileWatcher : IFileWatcher
    {
        /// <summary>
        /// Quiet period in milliseconds: FileChanged fires only once no further change has arrived
        /// for this long.
        /// </summary>
        private const int TimeoutMillis = 1000;

        public event EventHandler<GenericEventArgs<string>> FileChanged;
        
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GalrotroMainBusinessLayer);

        private FileSystemWatcher fileSystemWatcher;

        private Timer timer;

        private string watchedFile;

        public void DoWatchFile(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
            {
                return;
            }

            try
            {
            
                this.watchedFile = fullPath;
                string fileName = Path.GetFileName(fullPath);
                string directory = Path.GetDirectoryName(fullPath);

                // Created disarmed, before the watcher can raise events; only a change event arms it.
                this.timer = new Timer(WatchedFileChanged, null, Timeout.Infinite, Timeout.Infinite);

                // A bare file name gives an empty directory part, and a missing directory also
                // makes this constructor throw; the catch below only logs it, and the file stays
                // unwatched.
                this.fileSystemWatcher = new FileSystemWatcher(directory, fileName);
                this.fileSystemWatcher.EnableRaisingEvents = true;
                this.fileSystemWatcher.Changed += fileSystemWatcher_Changed;

            }
            catch(Exception ex)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, ex);
            }

        }
        public IEnumerable<IVsraAlert> VsraLogs { get; private set; }

        void fileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            bool isChanged = (e.ChangeType & WatcherChangeTypes.Changed) != 0;
            bool isCreated = (e.ChangeType & WatcherChangeTypes.Created) != 0;
            if (!isChanged && !isCreated)
            {
                return;
            }

            // Restarts the one-shot countdown on every event, so five writes 200 ms apart produce
            // a single callback 1000 ms after the last write.
            this.timer.Change(TimeoutMillis, Timeout.Infinite);

        }

        private void WatchedFileChanged(object state)
        {
            try
            {
                this.OnFileChanged(new GenericEventArgs<string>(this.watchedFile));
            }
            catch(Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
       }

        private void OnFileChanged(GenericEventArgs<string> e)
        {
            var fileChanged = this.FileChanged;
            if (fileChanged != null)
            {
                fileChanged(this, e);
            }
        }

    }
}
