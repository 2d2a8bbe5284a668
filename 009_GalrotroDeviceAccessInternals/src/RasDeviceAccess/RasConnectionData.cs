/*
 * Value type carrying per-connection figures: duration, speeds and data counts, all ints that only
 * this assembly can set.
 */
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Internals.RasDeviceAccess
{
    internal struct RasConnectionData : IL1RasConnectionData
    {
        #region Implementation of IL1RasConnectionData

        public int Duration { get; internal set; }

        public int UploadSpeed { get; internal set; }

        public int DownloadSpeed { get; internal set; }

        public int DataDownload { get; internal set; }

        public int DataUpload { get; internal set; }

        /// <summary>
        /// Computed on each read and not stored: 300 downloaded plus 200 uploaded gives 500.
        /// </summary>
        public int DataTransfer { get { return DataDownload + DataUpload; } }

        #endregion
    }
}
