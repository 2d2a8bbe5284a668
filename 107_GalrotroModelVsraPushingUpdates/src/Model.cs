/*
 * Keeps the current list of alerts read from a configured alerts file and signals AlertsChanged
 * whenever that file is re-read. The constructor chains the collaborators: a file change asks the
 * reader factory for a reader, the created reader goes to the parser, and the parsed alerts
 * replace the stored list. Reading Alerts stamps the last-opened time, and HasNewAlerts compares
 * each alert's creation date against that stamp.
 */
namespace Galrotro.Model.VsraPushingUpdates {
    using System;
    using System.Collections.Generic;

    using Galrotro.DataAccessor;
    using Galrotro.Contracts.Model;
    using Galrotro.Data;
    using Galrotro.LogEngine;

    internal sealed class Model : IVsraUpdatesModel
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GalrotroMainBusinessLayer);

        private List<IVsraAlert> alerts = new List<IVsraAlert>();

        private readonly IFileWatcher fileWatcher;

        private readonly ITextReaderFactory textReaderFactory;

        private readonly IVsraParser vsraParser;

        public event EventHandler AlertsChanged;

        public bool IsConfigured
        {
            get
            {
                return !string.IsNullOrEmpty(OpcoSettings.Profile.Features.AlertsPath);
            }
        }

        public bool HasNewAlerts
        {
            get
            {
                lock (this)
                {
                    // Counts only alerts created after the time last stamped by reading Alerts, so
                    // right after Alerts is read this is false unless some alert carries a later
                    // date.
                    return GetNewAlerts().Count > 0;
                }
            }
        }

        public bool HasAlerts
        {
            get
            {
                lock (this)
                {
                    return alerts.Count > 0;
                }
            }
        }

        public IEnumerable<IVsraAlert> Alerts
        {
            get
            {
                lock (this)
                {
                    MisaliaSettings.Profile.Gui.AlertsLastOpenedTimestamp = DateTime.Now;
                    return alerts;
                }
            }
        }
        public Model(IFileWatcher fileWatcher, ITextReaderFactory textReaderFactory, IVsraParser vsraParser)
        {

            // With no AlertsPath configured, nothing is stored or subscribed, so AlertsChanged
            // never fires and the list stays empty.
            if (!IsConfigured)
            {
                return;
            }

            this.fileWatcher = fileWatcher;
            this.textReaderFactory = textReaderFactory;
            this.vsraParser = vsraParser;

            try
            {
                // The handlers are attached before the first read because DoCreateReader does
                // nothing when ReaderCreated has no subscriber.
                this.fileWatcher.FileChanged += (sender, e) => this.textReaderFactory.DoCreateReader(e.Value);
                this.textReaderFactory.ReaderCreated += (sender, e) => this.vsraParser.DoParse(e.Value);
                this.vsraParser.Parsed += (sender, e) => this.OnAlertsChanged(e.Value);

                string fullPath = string.Empty;
                EnvironmentData.GetInstance().FileSystem.SpecialFolder(OpcoSettings.Profile.Features.AlertsPath, ref fullPath);

                // Loads the file once at start-up and then watches it for later changes.
                this.textReaderFactory.DoCreateReader(fullPath);
                this.fileWatcher.DoWatchFile(fullPath);
            }
            catch (Exception ex)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, ex);
            }

        }

        private List<IVsraAlert> GetNewAlerts()
        {
            lock (this)
            {
                return this.alerts.FindAll(logEntry => logEntry.CreationDate > MisaliaSettings.Profile.Gui.AlertsLastOpenedTimestamp);
            }
        }


        private void OnAlertsChanged(IEnumerable<IVsraAlert> newAlerts)
        {
            lock (this)
            {
                // The list is replaced, not merged, so alerts removed from the file disappear; the
                // event is raised after the lock is released.
                alerts = new List<IVsraAlert>(newAlerts);
            }

            var alertsChanged = this.AlertsChanged;
            if (alertsChanged != null)
            {
                alertsChanged(this, EventArgs.Empty);
            }
        }
    }
}
