/*
 * Exposes the count of new SMS with a change event, and a call that may remove a special incoming
 * message and return info.
 */
using System;
using Galrotro.Base.Contracts;

namespace Galrotro.Core.Contracts
{
    public interface ISmsIndicator
    {
        event Action NumberOfNewSmsChanged;

        int NumberOfNewSms { get; }

        bool RemoveSpecialIncomingSms(string phone, string message, DateTime timeSent, L0MessageClass messageClass, out string info);
    }
} // Galrotro.Core.Contracts
