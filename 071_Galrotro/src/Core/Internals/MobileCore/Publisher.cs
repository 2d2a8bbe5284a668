/*
 * Forwards changes of mobile state to the customization publisher, one method per L0Hotspot event.
 * Each method passes its string argument, such as a cell ID, LAC, RNC ID or device model, as both
 * values after the event. Special error handling takes no argument and sends a fixed constant
 * instead.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.Core.Internals.MobileCore
{
    internal static class Publisher
    {
        /// <summary>
        /// Sent as both values of the SpecialHandlingRequired event.
        /// </summary>
        private const string SpecialConnectErrorHandling = "SpecialConnectErrorHandling";

        internal static void NotifyCustomizationAboutCellIdChange(string cellId)
        {
            DataAccessor.Customization.Publisher.Publish(
                L0Hotspot.CellIdChanged,
                cellId,
                cellId);
        }

        internal static void NotifyCustomizationAboutLacChange(string lac)
        {
            DataAccessor.Customization.Publisher.Publish(
                L0Hotspot.LacChanged,
                lac,
                lac);
        }

        internal static void NotifyCustomizationAboutRncIdChange(string rncId)
        {
            DataAccessor.Customization.Publisher.Publish(
                L0Hotspot.RncIdChanged,
                rncId,
                rncId);
        }

        internal static void NotifyCustomizationAboutSpecialErrorHandling()
        {
            DataAccessor.Customization.Publisher.Publish(
                L0Hotspot.SpecialHandlingRequired,
                SpecialConnectErrorHandling,
                SpecialConnectErrorHandling);
        }

        internal static void NotifyCustomizationAboutDeviceDetected(string model)
        {
            DataAccessor.Customization.Publisher.Publish(
                L0Hotspot.DeviceDetected,
                model,
                model);
        }
    }
}
