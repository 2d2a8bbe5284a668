using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;

namespace Galrotro.Contracts.Presenter
{
    /// <summary>
    /// Resets stored monthly usage and picks the graph day.
    /// </summary>
    public interface IUsagePresenter
    {
        /// <summary>
        /// Resets monthly usage counter in data storage
        /// </summary>
        void ResetUsage();

        /// <summary>
        /// Sets the selected day in a monthly usage graph
        /// </summary>
        /// <param name="day"></param>
        void SetSelectedDay(int day);

        // Members the usage commands call
        void SetDisplayOption(IOption option);
        void SetLimit(IOption option);
        void SetLimitUnit(IOption option);
        void SetPreventionOption(IOption option);
        void SetWarning(WarningOptions option, bool selected);
    }
}
