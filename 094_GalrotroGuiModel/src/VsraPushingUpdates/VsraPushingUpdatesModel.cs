/*
 * Keeps the alerts read from a configured alerts file and tracks which ones are newer than the
 * user's last look. When configured, the constructor chains the collaborators. A file change makes
 * the reader factory open the file, the parser reads it, and OnAlertsChanged replaces the list and
 * raises AlertsChanged. The file is read once at construction and then watched. Reading Alerts
 * stamps the last-opened time that GetNewAlerts compares against.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.LogEngine;

namespace Galrotro.Gui.Model.VsraPushingUpdates
{
    internal sealed class VsraPushingUpdatesModel : IVsraUpdatesModel
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);
        private readonly IVsraParser vsraParser;
        private readonly IL2CoreGuiSeparation coreGuiSeparation;
        private readonly IFileWatcher fileWatcher;
        private readonly ITextReaderFactory textReaderFactory;
        private List<IVsraAlert> alerts;

        #region IVsraUpdatesModel Members

        public event Action AlertsChanged;

        public bool IsConfigured
        {
            get { return !string.IsNullOrEmpty(coreGuiSeparation.OpcoProfileFeaturesAlertsPath); }
        }

        public bool HasNewAlerts
        {
            get
            {
                lock (this)
                {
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
                lock(this)
                {
                    // Reading Alerts marks every current alert as seen. Example: with the stamp at
                    // 09:00 and alerts dated 08:00 and 10:00, HasNewAlerts is true; after Alerts
                    // is read at 11:00 it is false until a later-dated alert arrives.
                    coreGuiSeparation.UserProfileGuiAlertsLastOpenedTimestamp = DateTime.Now;
                    return alerts;
                }
            }
        }

        #endregion

        public VsraPushingUpdatesModel(IFileWatcher fileWatcher,
                                       ITextReaderFactory textReaderFactory,
                                       IVsraParser vsraParser,
                                       ICoreInstanceProvider coreInstanceProvider)
        {
            coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            alerts = new List<IVsraAlert>();

            // When unconfigured, the collaborators stay unassigned and nothing is read or watched;
            // the properties then report on the empty list.
            if (!IsConfigured)
            {
                return;
            }

            this.fileWatcher = fileWatcher;
            this.textReaderFactory = textReaderFactory;
            this.vsraParser = vsraParser;

            try
            {
                // Handlers are attached before the first read so that this read flows through the
                // same chain into the alert list.
                this.fileWatcher.FileChanged += (value) => this.textReaderFactory.DoCreateReader(value);
                this.textReaderFactory.ReaderCreated += (reader) => this.vsraParser.DoParse(reader);
                this.vsraParser.Parsed += (alerts) => OnAlertsChanged(alerts);
                string rawfileName = string.Empty;
                coreGuiSeparation.EnvironmentFileSpecialFolder(coreGuiSeparation.OpcoProfileFeaturesAlertsPath, ref rawfileName);
                // Read initial file - to make sure we are doing this
                this.textReaderFactory.DoCreateReader(rawfileName);

                this.fileWatcher.DoWatchFile(rawfileName);
            }
            catch (Exception exception)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, exception);
            }
        }

        private List<IVsraAlert> GetNewAlerts()
        {
            lock (this)
            {
                return alerts.FindAll(logEntry => logEntry.CreationDate > coreGuiSeparation.UserProfileGuiAlertsLastOpenedTimestamp);
            }
        }

        private void OnAlertsChanged(IEnumerable<IVsraAlert> newAlerts)
        {
            lock (this)
            {
                // The list is replaced rather than changed in place, so a list already returned by
                // Alerts stays as it was.
                alerts = new List<IVsraAlert>(newAlerts);
            }

            // Raised outside the lock on the thread that did the parsing, which after a file
            // change is the watcher's timer thread, not the UI thread.
            var alertsChangedEvent = AlertsChanged;
            if (alertsChangedEvent != null)
            {
                alertsChangedEvent();
            }
        }
    }
}
