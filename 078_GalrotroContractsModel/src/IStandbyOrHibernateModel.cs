using Galrotro.Contracts.Common;

namespace Galrotro.Contracts.Model
{
    /// <summary>
    /// Adds the sleep choice to the general options model; setting Standby false selects hibernate.
    /// </summary>
    public interface IStandbyOrHibernateModel : IOptionsModel
    {
        #region Properties
        /// <summary>
        /// Return true if Standby (Suspend to Ram) is selected,
        /// return false if Hibernate (Suspend to Disk) is selected
        /// </summary>
        bool Standby { get; set; }
        #endregion
    }
}
