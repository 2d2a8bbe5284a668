namespace Galrotro.Core.Internals.RemotingDataManager
{
	/// <summary>
	/// Calculates the speed accordding to the device bytes.
	/// </summary>
	internal class DeviceSpeedCalculator : SpeedCalculator
	{
		#region Fields

		/// <summary>
		/// Speed link dimension.
		/// </summary>
		private uint dimRcvTrm = 5;

		/// <summary>
		/// The receive speed list.
		/// </summary>
		private long[] rcvSpeed;

		/// <summary>
		/// The transmit speed list.
		/// </summary>
		private long[] trmSpeed;

		/// <summary>
		/// The maximum received and transmit link.
		/// </summary>
		private uint maxRcvTrm;

		/// <summary>
		/// The received and transmit link index.
		/// </summary>
		private uint indRcvTrm;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the log prefix.
		/// </summary>
		internal override string LogPrefix
		{
			get
			{
				return "DeviceSpeedCalculator";
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// A hook for derived classes to set minimum time for speed calculation.
		/// </summary>
		/// <param name="span">The measurement span.</param>
		protected override void DoResetSpan(ref long span)
		{
			// Samples less than 500 ms apart are skipped; the zero span makes Calculate keep its
			// state and wait for the next call.
			if (span < 500)
			{
				span = 0;
			}
		}

		/// <summary>
		/// Calculates the speed in bit/s.
		/// </summary>
		/// <param name="span">Time in ms since previous call.</param>
		/// <param name="received">Bytes received since previous call, speed will be placed here.</param>
		/// <param name="transmitted">Bytes txd since previous call. Speed will be placed here.</param>
		protected override void CalculateSpecific(long span, ref long received, ref long transmitted)
		{
			// Recorded before the values are overwritten; a zero receive count changes the weight
			// used for the newest sample.
			bool receivedOk = received != 0;

			// if first time
			if (rcvSpeed == null || trmSpeed == null)
			{
				// Created on the first sample and again after Reset, so the average starts over
				// with each session.
				rcvSpeed = new long[this.dimRcvTrm];
				trmSpeed = new long[this.dimRcvTrm];

				indRcvTrm = maxRcvTrm = 0;
			}

			// Uses 8800 rather than 8000, so these values come out 10 percent above the plain bit
			// rate.
			rcvSpeed[indRcvTrm] = (8800 * received) / span;
			trmSpeed[indRcvTrm] = (8800 * transmitted) / span;

			// Grows up to five, so the average covers only the samples taken so far.
			if (maxRcvTrm < dimRcvTrm)
			{
				maxRcvTrm++;
			}

			received = 0;
			transmitted = 0;
			uint weightSum = 0;

			for (uint i = 0; i < maxRcvTrm; i++)
			{
				uint dimLocalRcvTrm = maxRcvTrm;
				// The weight depends on how far a slot is from the newest one; the newest sample
				// gets weight maxRcvTrm.
				uint ind = (dimLocalRcvTrm + indRcvTrm - i) % dimLocalRcvTrm;
				uint weight = dimLocalRcvTrm - ind;

				// Every slot counts three times its weight, except the newest when its receive
				// count is nonzero, which counts once.
				if (i != indRcvTrm || receivedOk == false)
				{
					received = received + (weight * rcvSpeed[i] * 3);
					transmitted = transmitted + (weight * trmSpeed[i] * 3);
					weightSum += weight * 3;
				}
				else
				{
					received = received + (weight * rcvSpeed[i]);
					transmitted = transmitted + (weight * trmSpeed[i]);
					weightSum += weight;
				}
			}

			// The smallest weight is 1, so weightSum is never zero here.
			received = received / weightSum;
			transmitted = transmitted / weightSum;

			// Moves to the next ring slot and wraps after five, overwriting the oldest sample.
			indRcvTrm = (indRcvTrm = indRcvTrm + 1) % this.dimRcvTrm;
		}

		/// <summary>
		/// A hook to do something extra on Reset().
		/// </summary>
		protected override void Reset()
		{
			// Erase arrays, so no calculation by two moving average
			rcvSpeed = trmSpeed = null;
		}

		#endregion

	}
}
