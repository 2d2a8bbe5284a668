/*
 * Extends the options model with read-only access to traffic optimiser options.
 */
using Galrotro.Contracts.Common;
using Galrotro.Core.Contracts;

namespace Galrotro.Contracts.Model
{
    public interface IOptimisationModel : IOptionsModel
    {
        IOptionTrafficOptimiser TrafficOptimizerOptions { get; }
    }
}
