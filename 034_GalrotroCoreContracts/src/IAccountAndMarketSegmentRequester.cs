/*
 * Lets core code ask for a market segment or SIM detection dialog by raising events that carry
 * view data. Callers can also request the dialog directly and get a result back, or request it
 * together with a restart.
 */
using System;

namespace Galrotro.Core.Contracts
{
	public interface IAccountAndMarketSegmentRequester
	{
		#region properties

		string SelectedMarketSegmentName { get; }
		bool IsMarketSegmentChangeable { get; }

		#endregion

		#region Events

		event Action<IAccountAndMarketSegmentViewData> MarketSegmentDialogRequest;

		event Action<IAccountAndMarketSegmentViewData> SimDetectionDialogRequest;

		event Action RestartRequest;

		#endregion

		#region methods

		IAccountAndMarketSegmentRequestResult RequestMarketSegmentSelectionDialog(
			bool askMarketSegments);

		void RequestMarketSegmentSelectionDialogWithRestart();

		IAccountAndMarketSegmentViewData SupplyAccountAndMarketSegments();

		#endregion
	}
}
