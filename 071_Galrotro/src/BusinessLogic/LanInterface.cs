/*
 * Describes a wired network interface by name and Guid, with a validity flag that starts true and
 * is cleared by InvalidateObject. Equals throws on null and otherwise falls back to object
 * reference equality.
 */
using System;
using Galrotro.Core.Interfaces;
using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
    internal class LanInterface : ILanInterface
    {

        public string Name { get; private set; }

        #region methods implementation of IConnection

        public bool IsValidObject { get; private set; }

        public bool Equals(IInterface @interface)
        {
            if (@interface == null)
            {
                throw new ArgumentNullException();
            }

            if (base.Equals(@interface))
            {
                return true;
            }

            return false;
        }

        #region methods implementation of IInterface

        public Guid UniqueId { get; private set; }

        #endregion

        #region methods implementation of IConnectionProfile

        public void InvalidateObject()
        {
            IsValidObject = false;
        }

        #endregion

        /// <summary>
        /// Name and UniqueId are set only here; their private setters keep them fixed afterwards.
        /// </summary>
        internal LanInterface(String name, Guid uniqueId)
        {
            Name = name;
            IsValidObject = true;
            UniqueId = uniqueId;
        }

        #endregion
    }
}
