/*
 * Progress observer for one WLAN connect attempt: on timeout it tells the model which profile
 * timed out.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Wlan
{
	internal class WlanProgressContext : IProgressObserver
	{
		private readonly WlanLogicModel wlanModel;
		private string profileName;

		public int TimeToTimeout { get; private set; }

		public void TimeoutReached()
		{
			wlanModel.ConnectingTimeoutReached(profileName);
		}

		internal WlanProgressContext(WlanLogicModel wlanModel, string profileName)
		{
			this.wlanModel = wlanModel;
			this.profileName = profileName;
			// Starts at 60, and nothing in this class changes it.
			TimeToTimeout = 60;
		}
	}
}
