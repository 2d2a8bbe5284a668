using System;

using Galrotro.Base.Contracts;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Usage core feature
    /// </summary>
    public interface IL2UsageCore
    {
        /// <summary>
        /// Event when usage is refreshed
        /// </summary>
        event Action UsageSet;

        /// <summary>
        /// Gets the mobile duration.
        /// </summary>
        /// <value>The mobile duration in Ticks.</value>
        long MobileCollectedDuration { get; }

        /// <summary>
        /// Gets the mobile data transfer.
        /// </summary>
        /// <value>Gets the mobile bytes.</value>
        long MobileCollectedDataTransfer { get; }

        /// <summary>
        /// Gets the mobile previous duration.
        /// </summary>
        /// <value>Gets the mobile duration in Ticks.</value>
        long MobilePreviousDuration { get; }

        /// <summary>
        /// Gets the mobile previous data transfer.
        /// </summary>
        /// <value>Gets the mobile previous bytes.</value>
        long MobilePreviousDataTransfer { get; }

        /// <summary>
        /// Gets or sets the mobile data transfer at reset.
        /// </summary>
        /// <value>The mobile bytes at reset.</value>
        long MobileDataTransferAtReset { get; set; }

        /// <summary>
        /// Gets or sets the mobile duration at reset.
        /// </summary>
        /// <value>The mobile duration in Ticks at reset.</value>
        long MobileDurationAtReset { get; set; }

        /// <summary>
        /// URL to view usage
        /// </summary>
        /// <value>URL of usage details page.</value>
        string UsageUrl { get; }

        /// <summary>
        /// Gets a value indicating whether there is usage or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if there is; otherwise, <c>false</c>.
        /// </value>
        bool HasUsage { get; }

        /// <summary>
        /// Gets the general information.
        /// </summary>
        /// <returns>Value of usage general info.</returns>
        IL2CoreUsageGeneralInfo GetGeneralInfo();

        /// <summary>
        /// Gets the specific information.
        /// </summary>
        /// <param name="forMobile">if set to <c>true</c> [for mobile].</param>
        /// <returns>Value of usage specific info.</returns>
        IL2CoreUsageSpecificInfo GetSpecificInfo(bool forMobile);

        /// <summary>
        /// Set asking before usage disclaimer value.
        /// </summary>
        /// <param name="newValue">new value.</param>
        /// <remarks>Config gets set.</remarks>
        void SetAskBeforeShowingUsageDisclaimer(bool newValue);

        /// <summary>
        /// Sets the show hours.
        /// </summary>
        /// <param name="forMobile">if set to <c>true</c> [for mobile].</param>
        /// <param name="newValue">if set to <c>true</c> [new value].</param>
        /// <remarks>Connection Manger and Config gets set.</remarks>
        void SetShowHours(bool forMobile, bool newValue);

        /// <summary>
        /// Sets the show megabytes.
        /// </summary>
        /// <param name="forMobile">if set to <c>true</c> [for mobile].</param>
        /// <param name="newValue">if set to <c>true</c> [new value].</param>
        /// <remarks>Connection Manger and Config gets set.</remarks>
        void SetShowMegabytes(bool forMobile, bool newValue);

        /// <summary>
        /// Sets the prevent.
        /// </summary>
        /// <param name="forMobile">if set to <c>true</c> [for mobile].</param>
        /// <param name="newValue">if set to <c>true</c> [new value].</param>
        /// <remarks>Connection Manger and Config gets set.</remarks>
        void SetPrevent(bool forMobile, bool newValue);

        /// <summary>
        /// Sets the start day.
        /// </summary>
        /// <param name="forMobile">if set to <c>true</c> [for mobile].</param>
        /// <param name="newValue">The new start day.</param>
        /// <remarks>Connection Manger and Config gets set.</remarks>
        void SetStartDay(bool forMobile, int newValue);

        /// <summary>
        /// Sets the warn before.
        /// </summary>
        /// <param name="forMobile">if set to <c>true</c> [for mobile].</param>
        /// <param name="newValue">if set to <c>true</c> [new value].</param>
        /// <remarks>Connection Manger and Config gets set.</remarks>
        void SetWarnBefore(bool forMobile, bool newValue);

        /// <summary>
        /// Sets the warn when.
        /// </summary>
        /// <param name="forMobile">if set to <c>true</c> [for mobile].</param>
        /// <param name="newValue">if set to <c>true</c> [new value].</param>
        /// <remarks>Connection Manger and Config gets set.</remarks>
        void SetWarnWhen(bool forMobile, bool newValue);

        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <param name="forMobile">if set to <c>true</c> [for mobile].</param>
        /// <param name="newValue">The new data limit.</param>
        /// <param name="areMegabytes">if set to <c>true</c> [are megabytes].</param>
        /// <remarks>Connection Manger and Config gets set.</remarks>
        void SetData(bool forMobile, long newValue, bool areMegabytes);

        /// <summary>
        /// Sets the time.
        /// </summary>
        /// <param name="forMobile">if set to <c>true</c> [for mobile].</param>
        /// <param name="newValue">The new time limit.</param>
        /// <param name="areMinutes">if set to <c>true</c> [are minutes].</param>
        /// <remarks>Connection Manger and Config gets set.</remarks>
        void SetTime(bool forMobile, long newValue, bool areMinutes);

        /// <summary>
        /// Calculates the start end day.
        /// </summary>
        /// <param name="startDay">The start day.</param>
        /// <param name="startDate">To be filled with the day of month calculation is from.</param>
        /// <param name="stopDate">To be filled with the day of month (minus 1) calculation is from.</param>
        void CalculateStartEndDay(int startDay, out DateTime startDate, out DateTime stopDate);

        /// <summary>
        /// Change just the just for mobile value.
        /// </summary>
        /// <param name="forMobile">True if for Mobile.</param>
        void Changed(bool forMobile);

        /// <summary>
        /// Check if want to connect when connected only on another network.
        /// </summary>
        /// <returns>True if allows.</returns>
        bool IsMobileConnectionAllowed();

        /// <summary>
        /// Sets the mobile reset usage data when connected.
        /// </summary>
        void SetalvoZoResetUsageDataWhenConnected();

        /// <summary>
        /// Sets the mobile reset usage data when not connected.
        /// </summary>
        void SetalvoZoResetUsageDataWhenNotConnected();

        /// <summary>
        /// Sets up usage.
        /// </summary>
        void SetUpUsage();

        /// <summary>
        /// Function is enabled.
        /// </summary>
        /// <returns> True if enabled.</returns>
        bool IsFunctionEnabled();

        /// <summary>
        /// Get disclaimer to display usage.
        /// </summary>
        /// <returns>True if need to show disclaimer on new day.</returns>
        bool GetShowDisclaimer();

        /// <summary>
        /// Updates the type of the usage view.
        /// </summary>
        void UpdateUsageViewType();

        /// <summary>
        /// Gets the mobile and wlan usages at the same time.
        /// Sets last calculated to current time.
        /// </summary>
        /// <param name="mobileUsage">The mobile usage.</param>
        /// <param name="wlanUsage">The wlan usage.</param>
        void GetalvoZoAndWlanUsage(out IL2CoreUsageSpecificInfo mobileUsage, out IL2CoreUsageSpecificInfo wlanUsage);

        /// <summary>
        /// Sets Show Data and Usage View
        /// </summary>
        /// <param name="newUseData">True for data, false for session</param>
        /// <param name="newSessionAndMonthlySelection">True for monthly, false for session view</param>
        /// <returns>True if can use data view</returns>
        bool SetUseDataAndSessionAndMonthlySelection(bool isMobile, bool newUseData, L0UsageViewType newSessionAndMonthlySelection);
    }
}
