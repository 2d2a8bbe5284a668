/*
 * Declares a UI synchronization provider. It can initialize or disable a context, post or send
 * callbacks with an optional GUI-visible check, and track GUI visibility with a displayed event.
 */
using System;
using System.Threading;

namespace Galrotro.Core.Contracts
{
    public interface IUiSynchronizationProvider
    {
        void InitializeSynchronizationContext();

        void DisableSynchronizationContext();

        void Post(SendOrPostCallback callback, bool checkGuiVisible);

        void Post(SendOrPostCallback callback);

        void Send(SendOrPostCallback callback, bool checkGuiVisible);

        void Send(SendOrPostCallback callback);

        bool IsGuiVisible { get; set; }

        event Action GuiIsDisplayed;
    }
} // Galrotro.Core.Contracts
