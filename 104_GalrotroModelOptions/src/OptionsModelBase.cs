/*
 * Base for option pages that can be locked by one LockMode flag stored in the profile. IsLocked
 * reads and sets only that flag in the shared stored mode and leaves the other bits intact. Pages
 * built with LockMode.None are never lockable and ignore writes. Finish, IsAvailable and Restart
 * are defaults that subclasses override or set.
 */
using Galrotro.Contracts.Common;
using Galrotro.DataAccessor;

namespace Galrotro.Model.Options
{
    using Data;

    public class OptionsModelBase : IOptionsModel
    {
        private readonly LockMode lockMode;

        public OptionsModelBase(LockMode lockMode)
        {
            this.lockMode = lockMode;
        }

        public virtual void Finish()
        {
        }

        public virtual bool IsAvailable
        {
            get
            {
                return true;
            }
        }

        public virtual bool IsLocked
        {
            get
            {
                if (lockMode != LockMode.None)
                {
                    LockMode currentLockMode = MisaliaSettings.Profile.Locks.Locks;
                    // All bits of this page's flag must be set. For example, a stored LockLanguage
                    // | LockUpdates with the flag LockLanguage gives true.
                    return (currentLockMode & lockMode) == lockMode;
                }

                return false;
            }

            set
            {

                if (lockMode != LockMode.None)
                {
                    LockMode currentLockMode = MisaliaSettings.Profile.Locks.Locks;

                    if (value)
                    {
                        currentLockMode |= lockMode;
                    }
                    else
                    {
                        // ANDing with the complement removes only this page's bits.
                        currentLockMode &= ~lockMode;
                    }

                    MisaliaSettings.Profile.Locks.Locks = currentLockMode;
                }
            }
        }

        public virtual bool IsLockable
        {
            get
            {
                return lockMode != LockMode.None;
            }
        }

        public virtual bool Restart
        {
            get;
            set;
        }
    }
}
