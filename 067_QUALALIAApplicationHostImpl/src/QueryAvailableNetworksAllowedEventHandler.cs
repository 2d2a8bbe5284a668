namespace QUALALIA.ApplicationHost.Impl
{
	using System.Diagnostics;
	using Galrotro.Data;
	using Galrotro.LogEngine;

	/// <summary>
	/// Event handler for <see cref="EventType.BearerEnabled"/>.
	/// </summary>
	internal class QueryAvailableNetworksAllowedEventHandler : Module3EventHandler
	{
		/// <summary>
		/// Logger.
		/// </summary>
		private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Connection);

		/// <summary>
		/// Initializes a new instance of the <see cref="QueryAvailableNetworksAllowedEventHandler"/> class.
		/// </summary>
		/// <param name="serviceManager"><see cref="ServiceManager"/> instance.</param>
		public QueryAvailableNetworksAllowedEventHandler(ServiceManager serviceManager)
			: base(EventType.BearerEnabled, serviceManager)
		{ }

		/// <summary>
		/// Handles an event by possibly changing the state of <see cref="ServiceManager.ConnectionUi"/>.
		/// </summary>
		/// <param name="eventData">Data of the event to handle.</param>
		/// <param name="tracer">Tracer to act upon.</param>
		public override void HandleEvent(EventData eventData, Tracer tracer)
		{
			// The flag is set before the checks, so the final AND with it below is always true in
			// this handler.
			this.ServiceManager.QueryAvailableNetworksAllowed = true;
			Service service;
			bool queryAvailableNetworks = true;
			
			if ((service = this.ServiceManager[ServiceType.Bearer]) != null)
			{
				// Querying is allowed only when the bearer is settled as Disabled or Enabled. The
				// Disabling test is already implied by the equality checks.
				queryAvailableNetworks = service.State != State.Disabling &&
					(service.State == State.Disabled || service.State == State.Enabled);
			}

			// The device check only runs when the bearer check passed. A missing bearer or device
			// service does not block querying on its own account.
			if (queryAvailableNetworks)
			{
				if ((service = this.ServiceManager[ServiceType.Device]) != null)
				{
					queryAvailableNetworks = service.State != State.Disabling;
				}
			}
			
			queryAvailableNetworks = queryAvailableNetworks && this.ServiceManager.QueryAvailableNetworksAllowed;
			// The menu tool is enabled or disabled on every event, so a bearer in a transitional
			// state greys it out again.
			this.ServiceManager.ConnectionUi.SetViewAvailableMobileToolEnabled(queryAvailableNetworks);
			logger.Log(TraceLevel.Verbose, "QueryAvailableNetworksAllowed: " + queryAvailableNetworks);
		}
    }
}
