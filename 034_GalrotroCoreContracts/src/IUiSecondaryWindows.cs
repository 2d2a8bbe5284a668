/*
 * Declares a single event whose arguments wrap an IAccountAndMarketSegmentViewData payload for
 * subscribers.
 */
using System;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Platform;

namespace Galrotro.Core.Contracts
{
    public interface IUiSecondaryWindows
    {
		#region Events

		/// <summary>
		/// Implementers decide when this is raised and with what data.
		/// </summary>
		event EventHandler<GenericEventArgs<IAccountAndMarketSegmentViewData>> AskAccountAndMarketSegments;

		#endregion
    }

}
