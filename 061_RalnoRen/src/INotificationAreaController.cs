using System;

namespace RalnoRen
{

	/// <summary>
	/// Controls the notification area text, including POI search and cell id request progress.
	/// </summary>
	public interface INotificationAreaController : IDisposable
	{
		/// <summary>
		/// Text showing the current location to the user.
		/// </summary>
		string LocationText { get; set; }

		/// <summary>
		/// Called when request for POI search data is initiated.
		/// </summary>
		void SearchStarted();

		/// <summary>
		/// Called when request for POI search data is successfully completed.
		/// </summary>
		void SearchCompleted();

		/// <summary>
		/// Called when request for POI search data fails.
		/// </summary>
		void SearchFailed();

		/// <summary>
		/// Called when a request for POI search data completes, but no POI are found.
		/// </summary>
		void NoSearchResultsFound();

		/// <summary>
		/// Called when a request for Cell ID data is initiated.
		/// </summary>
		void CellIdRequestInitiated();

		/// <summary>
		/// Called when a request for Cell ID data completes.
		/// </summary>
		void CellIdRequestCompletedOk();

		/// <summary>
		/// Called when a request for Cell ID data fails.
		/// </summary>
		void CellIdRequestFailed();

		/// <summary>
		/// Sets the internet state text.
		/// </summary>
		/// <param name="text">Text</param>
		void SetInternetStateText(string text);

		/// <summary>
		/// Sets the text to be displayed in MISALIA state notification
		/// </summary>
		/// <param name="text">Text</param>
		void SetR10StateText(string text);
	}
}
