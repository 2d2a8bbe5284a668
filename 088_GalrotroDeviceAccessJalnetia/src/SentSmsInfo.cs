/*
 * Read-only outcome of sending one SMS: the message's Guid id, a success flag and error text. All
 * three are fixed by the internal constructor and stored as given, without checks.
 */
using System;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class SentSmsInfo : IL1SentSmsInfo
    {
        internal SentSmsInfo(Guid id, bool success, string errorInfo)
        {
            Id = id;
            Success = success;
            ErrorInfo = errorInfo;
        }

        public Guid Id
        {
            get;
            private set;
        }

        public bool Success
        {
            get;
            private set;
        }

        public string ErrorInfo
        {
            get;
            private set;
        }
    }
}
