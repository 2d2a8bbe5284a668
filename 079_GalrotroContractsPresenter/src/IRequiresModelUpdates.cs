/*
 * Declares a single parameterless void method, UpdateModel, that implementers must provide.
 */
namespace Galrotro.Contracts.Presenter
{
    public interface IRequiresModelUpdates
    {
        void UpdateModel();
    }
}
