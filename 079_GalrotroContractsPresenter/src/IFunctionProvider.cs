using Galrotro.Contracts.Common;

namespace Galrotro.Contracts.Presenter
{
    /// <summary>
    /// Interface giving access to the provided function.
    /// </summary>
    public interface IFunctionProvider
    {
        /// <summary>
        /// Gets the function object.
        /// </summary>
        IFunction Function { get; }
    }
}
