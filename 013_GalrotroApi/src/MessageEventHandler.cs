using System;

namespace Galrotro.Api
{
	/// <summary>
	/// Delegate that handles device callback events.
	/// </summary>
	[Serializable]
	public delegate void MessageEventHandler(object sender, CallbackEventArgs e);
}
