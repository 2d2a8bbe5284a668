/*
 * Direction for reordering, Up or Down, as taken by IMoveable.Move.
 */
namespace Galrotro.Contracts.Common
{
    public enum PriorizationDirection
    {
        Up,
        Down
    }
}
