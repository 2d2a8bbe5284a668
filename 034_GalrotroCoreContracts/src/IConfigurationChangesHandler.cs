/*
 * Two payload-free events; subscribers learn only that something changed and must re-read state.
 */
using System;

namespace Galrotro.Core.Contracts
{
    public interface IConfigurationChangesHandler
    {
        event Action AbcFeatureUpdated;
        event Action UsageViewUpdated;
    }
}
