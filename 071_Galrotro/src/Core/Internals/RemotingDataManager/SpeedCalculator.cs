using System.Diagnostics;
using Galrotro.Platform;
using Galrotro.Base.Contracts;


namespace Galrotro.Core.Internals.RemotingDataManager
{
    internal abstract class SpeedCalculator
    {
        private long rxBase = 0; //base rx number for traffic measumant 
        private long txBase = 0; //base tx number for traffic measumant

        /// <summary>
        /// Tick values are treated as milliseconds: the spans below are compared with 500 and
        /// scaled by 1000.
        /// </summary>
        private long timeOfMeas = TickProvider.GetTickCount(); //time of the last measument

        internal abstract string LogPrefix { get; }

        protected abstract void CalculateSpecific(long span, ref long received, ref long transmitted);

        internal long RxBytes { get; private set; }
        internal long TxBytes { get; private set; }
        internal long RxSpeed { get; private set; }
        internal long TxSpeed { get; private set; }

        // Adjust span for firm adapter speed or device speed (latency).
        // Decrease span if less than some limit => increase speed field for big increments of rx or tx.
        // Increase span if less than some limit => decrease speed field for small increments of rx or tx.
        protected virtual void DoResetSpan(ref long span)
        {
            // Only used for device speed to eliminate bizar correction of speed values.
        }

        // Right now value is corrected for fastboot
        internal void Calculate(long bytesReceived, long bytesTransmitted)
        {
            bool forgetResult = false; //do not show any speed to the user

            long currentTimeOfMeas = TickProvider.GetTickCount();

            // All-zero counters mean no session, so every figure is cleared and timeOfMeas is left
            // alone.
            if ((bytesReceived == 0) && (bytesTransmitted == 0))
            {
                RxSpeed = TxSpeed = 0;
                RxBytes = TxBytes = 0;
                return;
            }

            // Counters below the base mean the source was reset since Init. The sample is dropped
            // and the previous speeds stay as they were.
            if (bytesReceived < this.rxBase)
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, "{0} Calculate bytesReceived={1} less rxBase={2}", LogPrefix,
                                bytesReceived, this.rxBase);
                forgetResult = true; //we had Reset to BE from last measument (probably we had new logon from the user => we just drop this speed measurement) reason3424
            }
            if (bytesTransmitted < this.txBase)
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, "{0} Calculate bytesTransmitted={1} less txBase={2}", LogPrefix,
                                bytesTransmitted, this.txBase);
                forgetResult = true; //we had Reset to BE from last measument (probably we had new logon from the user => we just drop this speed measurement) reason3424
            }
            if (forgetResult == true) //we will show to the user speed 0 
            {
                return;
            }

            bytesReceived -= this.rxBase;
            bytesTransmitted -= this.txBase;

            // After rebasing, counters must not go backwards; a drop skips the sample without
            // updating the state.
            if (bytesReceived < this.RxBytes)
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, "{0} Calculate bytesReceived={1} less RxBytes={2}", LogPrefix,
                                bytesReceived, this.RxBytes);
                forgetResult = true; //we will show to the user speed 0 
            }
            if (bytesTransmitted < this.TxBytes)
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, "{0} Calculate bytesTransmitted={1} less TxBytes={2}", LogPrefix,
                                bytesTransmitted, this.TxBytes);
                forgetResult = true; //we will show to the user speed 0 
            }
            if (forgetResult == true)
            {
                return;
            }

            long span = currentTimeOfMeas - this.timeOfMeas;

            DoResetSpan(ref span);

            // With a span of zero or less, nothing is stored, so the next call measures the
            // increment over a longer span.
            if (span > 0)
            {
                long rx = bytesReceived - this.RxBytes;
                long tx = bytesTransmitted - this.TxBytes;

                CalculateSpecific(span, ref rx, ref tx);

                RxSpeed = rx;
                TxSpeed = tx;
                RxBytes = bytesReceived;
                TxBytes = bytesTransmitted;
                timeOfMeas = currentTimeOfMeas;
            }
        }

        protected virtual void Reset()
        {
        }

        // Right now value is corrected for fastboot
        internal void Init(long dataDownload, long dataUpload)
        {
            // The transmit base is kept 5000 bytes below the reported upload, so the first later
            // sample shows at least that much transmit.
            if (dataUpload > 10000) //10k bytes should at least be sent before TX burst will be treat seriously
            {
                this.txBase = dataUpload - 5000; //4609 is the toClient paket size of last 30.06.2016 debugging for speed == 0 problem,
            }                                    // we keep it smaller to be on the safe side
            else
            {
                this.txBase = 0; //lastspeedcalculation is forgitten INIT init with zero
            }

            // Small starting counts are not treated as a base; the receive base is used as given,
            // with no margin.
            if (dataDownload > 4000) //3970 is the amount of ReceivedDataBytes of last 30.06.2016 debugging
            {
                this.rxBase = dataDownload;
            }
            else
            {
                this.rxBase = 0; //lastspeedcalculation is forgotten INIT init with zero
            }
            EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "{0} Init({1}, {2}) rxBase={3}, txBase={4}", LogPrefix, dataDownload, dataUpload, this.rxBase, this.txBase);
        }

        // Right now value is corrected for fastboot
        internal void ResetMeasurement()
        {
            RxBytes = TxBytes = 0;
            RxSpeed = TxSpeed = 0;
            this.rxBase = this.txBase = 0;
            timeOfMeas = TickProvider.GetTickCount();
            Reset();
        }
    }

    //Device speed defines UI progressbar and is related to the speed, which the red LED displays.
    internal class DeviceSpeedCalculator : SpeedCalculator
    {
        private long[] rcvSpeed;
        private long[] trmSpeed;
        private uint maxRcvTrm;
        private uint indRcvTrm;
        private uint dimRcvTrm = (uint)5; //increased dim from 3 to 5. we need smoother conditions for wifi measurements thersholding

        internal override string LogPrefix
        {
            get
            {
                return "DeviceSpeedCalculator";
            }
        }

        protected override void DoResetSpan(ref long span)
        {
            // Calls under 500 ms apart are skipped by forcing a span of zero; the base class then
            // keeps the old time and byte counts, so the next sample covers the longer interval.
            if (span < 500)
            {
                span = 0; //no old values. reset the algorithm history,
                          //and calculate average speed value from rebased span == BIG value => relevantt span is equal to the old span.
            }
        }

        protected override void CalculateSpecific(long span, ref long received, ref long transmitted)
        {
            bool nonZeroNewSpeedAdded = (received != 0);

            if ((this.rcvSpeed == null) || (this.trmSpeed == null)) //ensure not null
            {
                this.rcvSpeed = new long[this.dimRcvTrm];
                this.trmSpeed = new long[this.dimRcvTrm];
                this.indRcvTrm = this.maxRcvTrm = 0;
            }

            // The scale 8800 differs from the 8000 used in the adapter calculation, so device
            // speeds come out 10% higher for the same bytes.
            this.rcvSpeed[this.indRcvTrm] = 8800 * received / span; //this values are important for bang-bang algorythm with immmidiate 0 position ON
            this.trmSpeed[this.indRcvTrm] = 8800 * transmitted / span;

            if (this.maxRcvTrm < this.dimRcvTrm) { this.maxRcvTrm++; }

            received = 0; transmitted = 0;
            uint summWeight = 0; ///amount of values taken into account
            uint i, j, ind, onlyrezNew;
            for (i = 0; i < this.maxRcvTrm; i++)//i means age!!!!0 is newest; maxRcvTrm = dimRcvTrm (5)
            {
                // Entries are weighted by slot index rather than by age, and older entries count
                // three times as much unless the current slot just got a nonzero value. A zero
                // reading therefore quickly pulls the average down.
                j = this.maxRcvTrm;
                ind = (j + this.indRcvTrm - i) % j;
                onlyrezNew = this.maxRcvTrm - ind; //security position angle - weight(drehmoment) - rezistent against negative weights due to old values
                if (i == this.indRcvTrm && nonZeroNewSpeedAdded != false)
                {
                    received += onlyrezNew * this.rcvSpeed[i];
                    transmitted += onlyrezNew * this.trmSpeed[i];
                    summWeight += onlyrezNew;  //update total weight to be shared
                }
                else
                {
                    received += onlyrezNew * this.rcvSpeed[i] * 3; //gurantee that speed 0 gets priority in the bang-bang algorithm for old values
                    transmitted += onlyrezNew * this.trmSpeed[i] * 3;
                    summWeight += onlyrezNew * 3;
                }
            }
            // summWeight is always positive here because maxRcvTrm is at least 1 after the
            // increment above.
            received /= (long)summWeight;
            transmitted /= (long)summWeight;
            this.indRcvTrm = (this.indRcvTrm + 1) % this.dimRcvTrm; //range check;
        }

        protected override void Reset()
        {
            rcvSpeed = trmSpeed = null;
        }
    }

    internal class AdapterSpeedCalculator : SpeedCalculator
    {
        internal override string LogPrefix { get { return "AdapterSpeedCalculator"; } }

        protected override void CalculateSpecific(long span, ref long received, ref long transmitted)
        {
            // Bytes per millisecond times 8000 gives bits per second. Example: 5000 bytes over
            // 1000 ms gives 40000.
            received = 8 * 1000 * received / span;
            transmitted = 8 * 1000 * transmitted / span;
        }
    }
}
