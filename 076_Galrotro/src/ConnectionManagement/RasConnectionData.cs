/*
 * Holds four integer connection statistics in a mutable struct that is copied by value on
 * assignment.
 */
namespace Galrotro.ConnectionManagement
{
    public struct RasConnectionData
    {
        public int Duration;
        public int UploadSpeed;
        public int DownloadSpeed;
        public int DataTransfer;
    }
}
