/*
 * Passes Post and Send requests, with or without the guiShouldBeVisible flag, straight through to
 * the core UI synchronization provider. The provider is fetched once in the constructor and reused
 * for every call, so GUI models can hand off callbacks without holding the core provider
 * themselves.
 */
namespace Galrotro.Gui.Model.Synchronization
{
    using System.Threading;
    using Galrotro.Core.Contracts;
    using Galrotro.Gui.Interfaces.Model;

    internal class SynchronizationLogicModel : ISynchronizationLogicModel
    {
        private readonly IUiSynchronizationProvider coreSynchronizationProvider;

        public void Post(SendOrPostCallback callback)
        {
            this.coreSynchronizationProvider.Post(callback);
        }

        public void Post(SendOrPostCallback callback, bool guiShouldBeVisible)
        {
            this.coreSynchronizationProvider.Post(callback, guiShouldBeVisible);
        }

        public void Send(SendOrPostCallback callback)
        {
            this.coreSynchronizationProvider.Send(callback);
        }

        public void Send(SendOrPostCallback callback, bool guiShouldBeVisible)
        {
            this.coreSynchronizationProvider.Send(callback, guiShouldBeVisible);
        }

        internal SynchronizationLogicModel(ICoreInstanceProvider coreInstanceProvider)
        {
            this.coreSynchronizationProvider = coreInstanceProvider.GetInstanceOf<IUiSynchronizationProvider>();
        }
    }
}
