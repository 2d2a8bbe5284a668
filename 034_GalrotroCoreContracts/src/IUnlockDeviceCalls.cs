/*
 * Contract exposing two events to show and remove a progress bar.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.Core.Contracts
{
    public interface IUnlockDeviceCalls
    {
        event MisaliaAction OnShowProgressbar;
        event MisaliaAction OnRemoveProgressbar;
    }
}
