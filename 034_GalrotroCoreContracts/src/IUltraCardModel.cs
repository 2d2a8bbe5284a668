/*
 * Declares the UltraCard model: presence and configuration flags, a notification setting, calls to
 * start and stop resolving, a call to configure as master, and an options-updated event.
 */
using Galrotro.Core.Contracts;
using System;
namespace Galrotro.Core.Contracts
{
    public interface IUltraCardModel
    {
        bool UltraCardToolVisible { get; }

        bool IsUltraCardPresent { get; }

        bool ConfiguredAsSmsUltraCard { get; }

        bool ShowUltraCardNotification { get; set; }

        bool HasUltraCard { get; }

        void StartResolving();

        void StopResolving();

        void ConfigureUltraCardAsMaster();

        event Action UltraCardOptionsUpdated;
    }
} // Galrotro.Core.Contracts
