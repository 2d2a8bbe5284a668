/*
 * A GUI device contract that adds a read-only enabled state.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.Contracts.Model
{
    public interface IWlanDevice : IGuiDevice
    {
        bool IsEnabled { get; }
    }
}
