/*
 * Declares the data and actions behind a voucher entry dialog. It covers titles and labels, length
 * limits for the code and the password, and sending or cancelling. Three request methods pair with
 * events to suspend or resume polling and to start a prepaid top-up. Cancel returns a Windows
 * Forms DialogResult.
 */
using System;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;

namespace Galrotro.Core.Contracts
{
    public interface IVoucherData
    {
        L0TwoWayState State { get; }

        string Title { get; }

        string InfoLabel { get; }

        string Progress { get; }

        string PassLabel { get; }

        int MaxLen { get; }

        int MinLen { get; }

        bool UsePassword { get; }

        int PassMaxLen { get; }

        int PassMinLen { get; }

        string Message { get; }

        string PrepayTopupHelpFileName { get; }

        void Send(string code, string pass);

        DialogResult Cancel();

        void RequestSuspendM3Poll();

        void RequestResumeM3Poll();

        void RequestPrepaidTopUp();

        event Action SuspendM3Poll;

        event Action ResumeM3Poll;

        event Action PrepaidTopUp;
    }
} // Galrotro.Core.Contracts
