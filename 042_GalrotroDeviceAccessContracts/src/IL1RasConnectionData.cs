/*
 * Dial-up connection figures: duration, upload and download speed, and data transferred, all as
 * Int32.
 */
using System;

namespace Galrotro.DeviceAccess.Contracts
{
    public interface IL1RasConnectionData
    {
        Int32 Duration { get; }
        Int32 UploadSpeed { get; }
        Int32 DownloadSpeed { get; }
        Int32 DataTransfer { get; }
    }
}
