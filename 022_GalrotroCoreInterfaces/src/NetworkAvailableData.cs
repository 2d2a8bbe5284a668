namespace Galrotro.Core.Interfaces
{
	using System;


	/// <summary>
	/// Immutable snapshot: every property has a private setter, so values are fixed at
	/// construction.
	/// </summary>
	internal class NetworkAvailableData
	{
		// Time for card removed -> accessable
		internal DateTime TimeWhenSimIsChangedToAccessible { get; private set; }
		/// <summary>
		/// Tick counts sit beside the wall-clock time, so elapsed durations can be taken as
		/// differences of ticks.
		/// </summary>
		internal long TicksWhenSimIsChangedToAccessible { get; private set; }
		
		// time for card removed -> network found (at least on network)
		internal long TicksWhenNetworkIsFoundFirstTime { get; private set; }


		/// <summary>
		/// The arguments are stored as given, with no check on their order or sign.
		/// </summary>
		internal NetworkAvailableData(DateTime timeWhenSimIsChangedToAccessible, long ticksWhenSimIsChangedToAccessible, long ticksWhenNetworkIsFoundFirstTime)
		{
			TimeWhenSimIsChangedToAccessible = timeWhenSimIsChangedToAccessible;
			TicksWhenSimIsChangedToAccessible = ticksWhenSimIsChangedToAccessible;
			TicksWhenNetworkIsFoundFirstTime = ticksWhenNetworkIsFoundFirstTime;
		}
	}
}
