/*
 * The outcome of a send, matched to its request by the Guid passed to SendSms.
 */
using System;

namespace Galrotro.DeviceAccess.Contracts
{
    public interface IL1SentSmsInfo
    {
        Guid Id { get; }
        Boolean Success { get; }
        String ErrorInfo { get; }
    }
}
