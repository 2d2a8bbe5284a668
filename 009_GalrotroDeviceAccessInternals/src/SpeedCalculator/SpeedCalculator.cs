using System;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Base.Contracts;


namespace Galrotro.DeviceAccess.Internals.SpeedCalculator
{
    // Speed calculator class:
    // used to calculate downlink/uplink speeds
    // Average data is used (size of buffer: dimRcvTrm)
    class SpeedCalculator : IL1SpeedCalculator
    {
        #region Private attributes
        /// <summary> Tick of last speed measurement </summary>
        private long timeOfMeas = TickProvider.GetTickCount();
        /// <summary> Dimension of receive/Transmit buffer </summary>
        private uint dimRcvTrm = 5;
        /// <summary> Previous value of downloaded bytes </summary>
        private long oldDLBytes;
        /// <summary> Previous value of downloaded bytes </summary>
        public long OldDLBytes
        {
            get { return this.oldDLBytes; }
        }

        /// <summary> Previous value of uploaded bytes </summary>
        private long oldULBytes;
        /// <summary> Previous value of uploaded bytes </summary>
        public long OldULBytes
        {
            get { return this.oldULBytes; }
        }

        /// <summary> Last value of downlink speed </summary>
        private long lastDownlinkSpeed;
        /// <summary> Last value of uplink speed </summary>
        private long lastUplinkSpeed;

        /// <summary> Array reporting recent Receive speed values </summary>
        private long[] rcvSpeed;
        /// <summary> Array reporting recent Transmit speed values </summary>
        private long[] trmSpeed;

        /// <summary> Initialized size of receive/transmit buffer </summary>
        private uint maxRcvTrm;
        /// <summary> Last received index in receive/transmit buffer </summary>
        private uint indRcvTrm;
        #endregion

        #region Public methods
        /// <summary> Calculate received and transmitted speed
        /// (instantaneous and average) from received and transmitted values
        /// downloaded and uploaded from last call of this function </summary>
        /// <param name="bytesReceived"> Received value during last measure </param>
        /// <param name="bytesTransmitted"> Transmitted value during last measure</param>
        /// <param name="downlinkSpeed"> Estimated downlink speed </param>
        /// <param name="uplinkSpeed"> Estimated transmitted speed </param>
        public void CalculateSpeed(
            long bytesReceived,
            long bytesTransmitted,
            out long downlinkSpeed,
            out long uplinkSpeed)
        {
            long timeOfMeas = this.timeOfMeas;
            long actualTime = TickProvider.GetTickCount();
            long dTime = actualTime - timeOfMeas;
            // Readings closer than 500 ms to the previous one are not sampled; the last speeds are
            // returned and the stored counters and time stay unchanged, so the bytes are counted
            // at the next accepted call.
            if (dTime < 500)
                dTime = 0;
            if (dTime > 0)
            {
                // A counter lower than the stored value (a restart or reset of the source) makes
                // the delta zero, not negative.
                if (this.oldDLBytes > bytesReceived)
                    this.oldDLBytes = bytesReceived;
                if (this.oldULBytes > bytesTransmitted)
                    this.oldULBytes = bytesTransmitted;
                long totalDL = bytesReceived - this.oldDLBytes;
                long totalUL = bytesTransmitted - this.oldULBytes;
                bool newData = (totalDL != 0);
                // The buffers are null at first and after ResetMeasurement; they are recreated
                // here and the fill count and write index restart at 0.
                if (null == this.rcvSpeed || null == this.trmSpeed)
                {
                    this.rcvSpeed = new long[this.dimRcvTrm];
                    this.trmSpeed = new long[this.dimRcvTrm];
                    this.indRcvTrm = this.maxRcvTrm = 0;
                }
                // Samples are scaled by 8 * 11 * 100 = 8800 per millisecond, 10% more than the
                // 8000 used in CalculateEx. Example: 1000 bytes over 1000 ms gives 8800.
                this.rcvSpeed[this.indRcvTrm] = (8 * 11 * 100 * totalDL) / dTime;
                this.trmSpeed[this.indRcvTrm] = (8 * 11 * 100 * totalUL) / dTime;
                // maxRcvTrm counts the filled slots up to dimRcvTrm, so the average only uses
                // written samples while the buffer fills.
                if (this.maxRcvTrm < this.dimRcvTrm)
                    this.maxRcvTrm++;
                totalDL = 0;
                totalUL = 0;
                uint milli = 0;
                // appllica pesi ponderati
                for (uint i = 0; i < this.maxRcvTrm; ++i)
                {
                    // Weights favour recent samples: the slot just written gets w2 = n, the one
                    // before it n-1, down to 1 for the oldest. With n = 5 and indRcvTrm = 2, slots
                    // 2,1,0,4,3 get weights 5,4,3,2,1.
                    uint n = maxRcvTrm;
                    uint w1 = (n + this.indRcvTrm - i) % n;
                    uint w2 = n - w1;
                    // The newest sample counts once when it carried download bytes and three times
                    // otherwise, like every older sample. So a fresh non-zero reading pulls the
                    // average less than history does.
                    if (i == this.indRcvTrm && newData)
                    {
                        totalDL += w2 * this.rcvSpeed[i];
                        totalUL += w2 * this.trmSpeed[i];
                        milli += w2;
                    }
                    else
                    {
                        totalDL += w2 * (this.rcvSpeed[i] * 3);
                        totalUL += w2 * (this.trmSpeed[i] * 3);
                        milli += w2 * 3;
                    }
                }
                // milli is never zero here: maxRcvTrm is at least 1 after the increment above, and
                // each weight w2 is at least 1.
                totalDL = totalDL / milli;
                totalUL = totalUL / milli;
                // The write index wraps, so once the buffer is full the oldest sample is
                // overwritten.
                this.indRcvTrm = (++this.indRcvTrm) % this.dimRcvTrm;

                downlinkSpeed = totalDL;
                uplinkSpeed = totalUL;
                // The counters and time are stored only after a sample is taken, so each delta
                // covers the whole time since the last accepted call.
                this.oldDLBytes = bytesReceived;
                this.oldULBytes = bytesTransmitted;
                this.timeOfMeas = actualTime;
                this.lastDownlinkSpeed = downlinkSpeed;
                this.lastUplinkSpeed = uplinkSpeed;
            }
            else
            {
                downlinkSpeed = this.lastDownlinkSpeed;
                uplinkSpeed = this.lastUplinkSpeed;
            }
        }
        /// <summary> Calculate received and transmitted speed (instantaneous and average)
        /// from received and transmitted val
        /// ues downloaded and uploaded from last call of this function </summary>
        /// <param name="bytesReceived"> Received value during last measure </param>
        /// <param name="bytesTransmitted"> Transmitted value during last measure</param>
        /// <param name="downlinkSpeed"> Estimated downlink speed </param>
        /// <param name="uplinkSpeed"> Estimated transmitted speed </param>
        public void CalculateEx(long bytesReceived, long bytesTransmitted, out long downlinkSpeed, out long uplinkSpeed)
        {
            long actualTime = TickProvider.GetTickCount();
            long dTime = actualTime - this.timeOfMeas;
            // No minimum interval here: any positive elapsed time gives a plain rate with no
            // averaging. Example: 2000 bytes over 500 ms gives 8000 * 2000 / 500 = 32000.
            if (dTime > 0)
            {
                // A counter that went backwards is treated as zero new bytes, as in
                // CalculateSpeed.
                if (this.oldDLBytes > bytesReceived)
                    this.oldDLBytes = bytesReceived;
                if (this.oldULBytes > bytesTransmitted)
                    this.oldULBytes = bytesTransmitted;
                long totalDL = bytesReceived - this.oldDLBytes;
                long totalUL = bytesTransmitted - this.oldULBytes;
                if (null == this.rcvSpeed || null == this.trmSpeed)
                {
                    this.rcvSpeed = new long[this.dimRcvTrm];
                    this.trmSpeed = new long[this.dimRcvTrm];
                }
                totalDL = (8000 * totalDL) / dTime;
                totalUL = (8000 * totalUL) / dTime;
                downlinkSpeed = totalDL;
                uplinkSpeed = totalUL;
                this.oldDLBytes = bytesReceived;
                this.oldULBytes = bytesTransmitted;
                this.timeOfMeas = actualTime;
                this.lastDownlinkSpeed = downlinkSpeed;
                this.lastUplinkSpeed = uplinkSpeed;
            }
            else
            {
                downlinkSpeed = this.lastDownlinkSpeed;
                uplinkSpeed = this.lastUplinkSpeed;
            }
        }

        /// <summary> Refresh measurement reseting speed </summary>
        public void ResetMeasurement()
        {
            // Clearing the buffers makes the next CalculateSpeed call start a fresh average. The
            // stored counters go to 0, so the first delta after a reset is the full counter value
            // passed in.
            this.rcvSpeed = this.trmSpeed = null;
            this.oldDLBytes = this.oldULBytes = 0;
            this.lastDownlinkSpeed = 0;
            this.lastUplinkSpeed = 0;
            // Restarting the timer means the next CalculateSpeed call must wait 500 ms before it
            // takes a sample.
            this.timeOfMeas = TickProvider.GetTickCount();
        }
        #endregion
    }
}
