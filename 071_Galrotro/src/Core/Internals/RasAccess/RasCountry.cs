using Galrotro.Core.Contracts;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.Core.Internals.RasAccess
{
    /// <summary>
    /// Holds the id and name of a country.
    /// </summary>
    internal sealed class RasCountry : IRasCountry
    {
        /// <summary>
        /// country object form the device
        /// </summary>
        private readonly IL1RasCountry l1RasCountry;

        /// <summary>
        /// Initializes a new instance of the <see cref="RasCountry"/> class.
        /// </summary>
        /// <param name="l1RasCountry">The L1 RAS country.</param>
        internal RasCountry(IL1RasCountry l1RasCountry)
        {
            // No null check is made, so the properties throw if the constructor receives null.
            this.l1RasCountry = l1RasCountry;
        }
        #region Implementation of IRasCountry
        /// <summary>
        /// Gets the ID of the country. This might be 'DE' for GERMANY.
        /// </summary>
        public string Id
        {
            // Both properties read through to the device object on every access and are never
            // cached.
            get { return this.l1RasCountry.Id; }
        }

        /// <summary>
        /// Gets the Name of the country.
        /// </summary>
        public string Name
        {
            get { return this.l1RasCountry.Name; }
        }
        #endregion
    }
}
