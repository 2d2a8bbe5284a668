using Galrotro.Base.Contracts;
using CustomizationPublisher = Galrotro.DataAccessor.Customization.Publisher;

namespace Galrotro.Core.Internals.MobileCore
{
	/// <summary>
	/// Provides method for publishing for customization data.
	/// </summary>
	internal static class Publisher
	{
		/// <summary>
		/// This constant is passed both as the published value and as the third argument. It is not
		/// taken from any device or network state.
		/// </summary>
		private const string SpecialConnectErrorHandling = "SpecialConnectErrorHandling";

		/// <summary>
		/// Notifies the customization about cell id change.
		/// </summary>
		/// <param name="cellId">Cell id.</param>
		internal static void NotifyCustomizationAboutCellIdChange(string cellId)
		{
			// Every hotspot publish passes the same string twice, as both the value and the third
			// argument, so callers supply it once.
			CustomizationPublisher.Publish(L0Hotspot._csHotspotCell, cellId, cellId);
		}

		/// <summary>
		/// Notifies the customization about lac change.
		/// </summary>
		/// <param name="lac">Lac.</param>
		internal static void NotifyCustomizationAboutLacChange(string lac)
		{
			CustomizationPublisher.Publish(L0Hotspot._csHotspotLac, lac, lac);
		}

		/// <summary>
		/// Notifies the customization about rnc id change.
		/// </summary>
		/// <param name="rncId">Rnc id.</param>
		internal static void NotifyCustomizationAboutRncIdChange(string rncId)
		{
			CustomizationPublisher.Publish(L0Hotspot._csHotspotRncId, rncId, rncId);
		}

		/// <summary>
		/// This call takes no input. It always publishes the fixed SpecialConnectErrorHandling
		/// marker to the product-force hotspot.
		/// </summary>
		internal static void NotifyCustomizationAboutSpecialErrorHandling()
		{
			CustomizationPublisher.Publish(L0Hotspot._csHotspotProdForce, SpecialConnectErrorHandling, SpecialConnectErrorHandling);
		}

		/// <summary>
		/// Notifies the customization about device detected.
		/// </summary>
		/// <param name="model">Device model</param>
		internal static void NotifyCustomizationAboutDeviceDetected(string model)
		{
			// This reports a detected modem model. NotifyCustomizationAboutSelectedDevice reports
			// the selected one to a separate hotspot.
			CustomizationPublisher.Publish(L0Hotspot._csHotspotProdIdModem, model, model);
		}

		/// <summary>
		/// Notifies the customization about selected device.
		/// </summary>
		/// <param name="model">Device model</param>
		internal static void NotifyCustomizationAboutSelectedDevice(string model)
		{
			CustomizationPublisher.Publish(L0Hotspot._csHotspotProdIdSelmodul, model, model);
		}
	}
}
