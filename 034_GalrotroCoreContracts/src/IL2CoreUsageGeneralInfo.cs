using Galrotro.Base.Contracts;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Usage general info interface
    /// </summary>
    public interface IL2CoreUsageGeneralInfo
    {
        /// <summary>
        /// True if want to prompt user before showing usage disclaimer.
        /// </summary>
        /// <value>
        /// Value of the flag.
        /// </value>
        bool AskBeforeShowingUsageDisclaimer { get; }

        /// <summary>
        /// Usage view in opco.
        /// </summary>
        /// <value>
        /// The opco.
        /// </value>
        L0UsageViewType OpcoView { get; }

        /// <summary>
        /// Usage display view in opco.
        /// </summary>
        /// <value>
        /// Value of the profile view type.
        /// </value>
        L0UsageViewType OpcoSessionAndMonthlySelection { get; }

        /// <summary>
        /// Usage view in profile.
        /// </summary>
        /// <value>
        /// The profile.
        /// </value>
        L0UsageViewType ProfileView { get; }

        /// <summary>
        /// Usage display view in profile.
        /// </summary>
        /// <value>
        /// Value of the profile view type.
        /// </value>
        L0UsageViewType ProfileSessionAndMonthlySelection { get; }
    }
}
