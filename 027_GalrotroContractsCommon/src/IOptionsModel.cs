/*
 * Options page model with availability, lock state, a restart flag and a Finish step.
 */
namespace Galrotro.Contracts.Common
{
    public interface IOptionsModel
    {
        bool IsAvailable { get; }

        bool IsLocked { get; set; }

        bool IsLockable { get; }

        bool Restart { get; set; }

        void Finish();
    }
}
