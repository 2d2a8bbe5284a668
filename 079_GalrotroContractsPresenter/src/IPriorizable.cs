using Galrotro.Contracts.Common;

namespace Galrotro.Contracts.Presenter
{
    /// <summary>
    /// Moves an item one step in the given direction in a priority list.
    /// </summary>
    public interface IPriorizable
    {
        void Move(PriorizationDirection direction);
    }
}
