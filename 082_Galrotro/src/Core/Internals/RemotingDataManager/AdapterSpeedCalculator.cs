namespace Galrotro.Core.Internals.RemotingDataManager
{
	/// <summary>
	/// Calculates the speed acording to the nic bytes.
	/// </summary>
	internal class AdapterSpeedCalculator : SpeedCalculator
	{
		#region Properties

		/// <summary>
		/// Gets the log prefix.
		/// </summary>
		internal override string LogPrefix
		{
			get
			{
				return "AdapterSpeedCalculator";
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Calculates the speed in bit/s.
		/// </summary>
		/// <param name="span">Time in ms since previous call.</param>
		/// <param name="received">Bytes received since previous call, speed will be placed here.</param>
		/// <param name="transmitted">Bytes txd since previous call. Speed will be placed here.</param>
		protected override void CalculateSpecific(long span, ref long received, ref long transmitted)
		{
			// Bytes per millisecond times 8000 gives bits per second; 1250 bytes over 1000 ms
			// gives 10000 bit/s. The span is more than zero here, so there is no division by zero.
			received = (8000 * received) / span;
			transmitted = (8000 * transmitted) / span;
		}

		#endregion
	}
}
