/*
 * Turns cumulative received and transmitted byte counters into smoothed downlink and uplink rates.
 * A call at least 500 ticks after the last accepted one stores a rate in a five-slot ring buffer
 * and returns a weighted average favouring the newest samples. Earlier calls repeat the last
 * result.
 */
using Galrotro.Data;


namespace Galrotro.DeviceAccess.Internals
{
	public class SpeedCalculator
	{
		private uint dimRcvTrm = 5;
		private long oldDLBytes = 0;
		private long oldULBytes = 0;
		private long lastDownlinkSpeed = 0;
		private long lastUplinkSpeed = 0;
		private long timeOfMeas = Utilities.TickCount;
		private long[] rcvSpeed = null, trmSpeed = null;
		/// <summary>
		/// maxRcvTrm counts filled slots, up to dimRcvTrm; indRcvTrm is the slot the next sample
		/// goes into.
		/// </summary>
		private uint maxRcvTrm = 0, indRcvTrm = 0;

		/// <summary>
		/// For debug and test purposes only
		/// </summary>
		public long OldDLBytes { get { return oldDLBytes; } }
		/// <summary>
		/// For debug and test purposes only
		/// </summary>
		public long OldULBytes { get { return oldULBytes; } }

		public void CalculateSpeed(long bytesReceived, long bytesTransmitted, out long downlinkSpeed, out long uplinkSpeed)
		{
			long oldTimeOfMeas = timeOfMeas;
			long newTimeOfMeas = Utilities.TickCount;
			long talkingTime;
			// Short calls leave timeOfMeas and the byte baselines untouched, so elapsed time keeps
			// growing until it reaches 500.
			if ((talkingTime = newTimeOfMeas - oldTimeOfMeas) < 500)
				talkingTime = 0;
			if (talkingTime > 0)    //measurement has made
			{
				long cntDL = bytesReceived - oldDLBytes;
				long cntUL = bytesTransmitted - oldULBytes;
                if (rcvSpeed == null || trmSpeed == null)
                {
                    rcvSpeed = new long[dimRcvTrm];
                    trmSpeed = new long[dimRcvTrm];
                    indRcvTrm = maxRcvTrm = 0;
                }
				// Scales the byte delta by 8000 over the elapsed ticks; e.g. 1000 bytes over 1000
				// ticks gives 8000.
				rcvSpeed[indRcvTrm] = 8000 * cntDL / talkingTime;
				trmSpeed[indRcvTrm] = 8000 * cntUL / talkingTime;
                if (maxRcvTrm < dimRcvTrm)
                    maxRcvTrm++;
				cntDL = cntUL = 0;
				uint weightReceive = 0;
                for (uint i = 0; i < maxRcvTrm; ++i)
                {
                    // The newest slot gets weight maxRcvTrm and each older slot one less; e.g.
                    // samples 100 then 400 weigh 1 and 2, giving (100 + 800) / 3 = 300.
                    uint dim = (uint) maxRcvTrm,
                         cntDim = (dim + indRcvTrm - i) % dim,
                         weight = dim - cntDim;
                    cntDL += weight * rcvSpeed[i];
                    cntUL += weight * trmSpeed[i];
                    weightReceive += weight;
                }
				cntDL /= weightReceive;
				cntUL /= weightReceive;
				indRcvTrm = (indRcvTrm + 1) % dimRcvTrm;
				downlinkSpeed = cntDL;
				uplinkSpeed = cntUL;
				oldDLBytes = bytesReceived;
				oldULBytes = bytesTransmitted;
				timeOfMeas = newTimeOfMeas;
				lastDownlinkSpeed = downlinkSpeed;
				lastUplinkSpeed = uplinkSpeed;
			}
			else
			{
				downlinkSpeed = lastDownlinkSpeed;
				uplinkSpeed = lastUplinkSpeed;
			}
		}
		public void ResetMeasurement()
		{
			// The next accepted call reallocates the buffers and restarts the weighting; with zero
			// baselines it takes the full counters as its byte delta.
			rcvSpeed = trmSpeed = null;
			oldDLBytes = oldULBytes = 0;
			lastDownlinkSpeed = 0;
			lastUplinkSpeed = 0;
			timeOfMeas = Utilities.TickCount;
		}
	}
}
