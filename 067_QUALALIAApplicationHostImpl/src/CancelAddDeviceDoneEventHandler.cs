namespace QUALALIA.ApplicationHost.Impl
{
	using Galrotro.Data;
	using Galrotro.LogEngine;

	/// <summary>
	/// Handler for EventType.CANCEL_ADD_DEVICE_DONE
	/// </summary>
	internal class CancelAddDeviceDoneEventHandler : Module3EventHandler
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CancelAddDeviceDoneEventHandler"/> class.
		/// </summary>
		/// <param name="serviceManager"><see cref="ServiceManager"/> instance.</param>
		public CancelAddDeviceDoneEventHandler(ServiceManager serviceManager)
			: base(EventType.CancelAddDeviceDone, serviceManager)
		{ }

		/// <summary>
		/// Handles an event by possibly changing the state of <see cref="ServiceManager.ConnectionUi"/>.
		/// </summary>
		/// <param name="eventData">Data of the event to handle.</param>
		/// <param name="tracer">Tracer to act upon.</param>
		public override void HandleEvent(EventData eventData, Tracer tracer)
		{
			// The event carries no data that is used here; cancelling an add-device operation only
			// triggers a refresh of whatever depends on the device.
			this.ServiceManager.UpdateDeviceDependencies();
		}
	}
}
