/*
 * Shared base for option page models. It holds the core separation object and the page's lock
 * bits, and it implements locking by reading and writing those bits in the core's user profile
 * mask. A lock mode of zero marks a page as not lockable, so IsLocked then reads false and setting
 * it does nothing. Finish, IsAvailable and Restart are defaults that subclasses override.
 */
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Options
{
    
    internal class OptionsModelBase : IOptionsModel
    {
        protected readonly IL2CoreGuiSeparation coreGuiSeparation;
        private readonly L0LockMode lockMode;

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
                if (lockMode == 0)
                {
                    return false;
                }
                var locks = coreGuiSeparation.UserProfileLocksLocks;
                // With a multi-bit lockMode, the page is locked only when all of its bits are set.
                // For example, a mask of Startup | Language with lockMode Language gives true.
                return (locks & lockMode) == lockMode;
            }
            set
            {
                if (lockMode != 0)
                {
                    var locks = coreGuiSeparation.UserProfileLocksLocks;
                    if (value)
                    {
                        locks = locks | lockMode;
                    }
                    else
                    {
                        // Clears only this page's bits and leaves the other pages' locks in the
                        // mask.
                        locks = locks & ~lockMode;
                    }
                    coreGuiSeparation.UserProfileLocksLocks = locks;
                }
            }
        }

        public virtual bool IsLockable
        {
            get
            {
                return lockMode != 0;
            }
        }

        public virtual bool Restart { get; set; }

        internal OptionsModelBase(ICoreInstanceProvider coreInstanceProvider, L0LockMode lockMode)
        {
            coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            this.lockMode = lockMode;
        }
    }
}
