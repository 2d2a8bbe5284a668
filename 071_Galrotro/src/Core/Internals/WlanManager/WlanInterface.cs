using System;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;

namespace Galrotro.Core.Internals.WlanManager
{
    /// <summary>
    /// All properties are set only in the constructor, except IsValidObject, which can only go from
    /// true to false.
    /// </summary>
    internal class WlanInterface: IWlanInterface, IInterface
    {
        // - Name is readable for everyone and is writable in this namespace
        // - IsValidObject is readable for everyone and is writable in this namespace
        // - UniqueId is readable for everyone and is writable in this namespace
        // - Index is readable for everyone and is writable in this namespace

        #region Name property
        /// <summary>
        /// Holds the name of the network interface (friendly name)
        /// </summary>
        public string Name { get; private set; }
        #endregion

        #region IsValidObject property
        /// <summary>
        /// Tells if this object is still valid (i.e. not removed), always "true" when the object is created.
        /// </summary>
        public bool IsValidObject { get; private set; }
        #endregion

        #region UniqueId property
        /// <summary>
        /// Identifies uniquely this interface.
        /// </summary>
        public Guid UniqueId { get; private set; }
        #endregion

        #region Index property
        /// <summary>
        /// This index is expected to stay the same for a given interface, whatever the situation, including a restart
        /// </summary>
        /// <remarks>Idem lan_interface::index</remarks>
        public Int64 Index { get; private set; }
        #endregion

        /// <summary>
        /// There is no way back to valid. A removed interface keeps its name and IDs, but holders
        /// should check IsValidObject.
        /// </summary>
        internal void InvalidateObject() {
            this.IsValidObject = false;
        }

        internal WlanInterface(string name, Guid uniqueId, Int64 index)
        {
            this.Name = name;
            this.IsValidObject = true;
            this.UniqueId = uniqueId;
            this.Index = index;
        }
    }
}
