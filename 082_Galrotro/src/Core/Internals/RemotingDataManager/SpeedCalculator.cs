namespace Galrotro.Core.Internals.RemotingDataManager
{
	using System.Diagnostics;

	using Galrotro.LogEngine;
	using Galrotro.Base.Contracts;

	/// <summary>
	/// The base class for a throughput calculation class.
	/// </summary>
	internal abstract class SpeedCalculator
	{
		#region Fields
		/// <summary>
		/// Logger object
		/// </summary>
		private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Core);

		/// <summary>
		/// The base for received bytes.
		/// </summary>
		private long rxBase;

		/// <summary>
		/// The base for transmitted bytes.
		/// </summary>
		private long txBase;

		/// <summary>
		/// The time of measurement.
		/// </summary>
		private long timeOfMeas = TickProvider.GetTickCount();

		#endregion

		#region Properties
		
		/// <summary>
		/// Gets the log prefix.
		/// </summary>
		internal abstract string LogPrefix { get; }

		/// <summary>
		/// Gets received Bytes.
		/// </summary>
		internal long RxBytes
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets transmitted Bytes.
		/// </summary>
		internal long TxBytes
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets receive speed.
		/// </summary>
		internal long RxSpeed
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the transmit speed.
		/// </summary>
		internal long TxSpeed
		{
			get;
			private set;
		}
		#endregion
		#region Methods

		/// <summary>
		/// A hook for derived classes to set minimum time for speed calculation.
		/// </summary>
		/// <param name="span">The measurement span.</param>
		protected virtual void DoResetSpan(ref long span)
		{
		}

		/// <summary>
		/// Calculates RxSpeed and TxSpeed. 
		/// Must be called after Init() (eg by OnIsConnected()) and after any device change.
		/// </summary>
		/// <param name="bytesReceived">The current received byte value.</param>
		/// <param name="bytesTransmitted">The current transmitted byte value.</param>
		internal void Calculate(long bytesReceived, long bytesTransmitted)
		{
			bool err = false;

			// The time is read before the early returns, but it is stored only when a speed is
			// worked out.
			long now = TickProvider.GetTickCount();
			// Both counters at zero are taken as no traffic or no connection: speeds and totals
			// drop to zero, while the bases and the time of measurement stay as they were.
			if (bytesReceived == 0 && bytesTransmitted == 0)
			{
				RxSpeed = TxSpeed = 0;
				RxBytes = TxBytes = 0;
				return;
			}

			// A counter below its base, for example after the device restarts its counting, gives
			// up on this sample; no state is changed.
			if (bytesReceived < this.rxBase)
			{
				logger.Log(TraceLevel.Error, "{0} Calculate bytesReceived={1} less rxBase={2}", this.LogPrefix, bytesReceived, this.rxBase);
				err = true;
			}

			if (bytesTransmitted < this.txBase)
			{
				logger.Log(TraceLevel.Error, "{0} Calculate bytesTransmitted={1} less txBase={2}", this.LogPrefix, bytesTransmitted, this.txBase);
				err = true;
			}

			if (err)
			{
				return;
			}

			// From here the values are bytes since the start of the session, not raw counter
			// readings.
			bytesReceived -= this.rxBase;
			bytesTransmitted -= this.txBase;

			// A session total that goes down would give a negative speed, so the sample is
			// dropped.
			if (bytesReceived < this.RxBytes)
			{
				logger.Log(TraceLevel.Error, "{0} Calculate bytesReceived={1} less RxBytes={2}", this.LogPrefix, bytesReceived, this.RxBytes);
				err = true;
			}

			if (bytesTransmitted < this.TxBytes)
			{
				logger.Log(TraceLevel.Error, "{0} Calculate bytesTransmitted={1} less TxBytes={2}", this.LogPrefix, bytesTransmitted, this.TxBytes);
				err = true;
			}

			if (err)
			{
				return;
			}

			// The span is in milliseconds; a derived class may set it to zero to skip samples
			// taken too close together.
			long span = now - this.timeOfMeas;
			this.DoResetSpan(ref span);

			// When the span is zero or less, the totals and the time are kept, so the next call
			// measures over the longer interval.
			if (span > 0)
			{
				long receivedDiff = bytesReceived - this.RxBytes;
				long transmittedDiff = bytesTransmitted - this.TxBytes;
				this.CalculateSpecific(span, ref receivedDiff, ref transmittedDiff);

				RxSpeed = receivedDiff;
				TxSpeed = transmittedDiff;
				RxBytes = bytesReceived;
				TxBytes = bytesTransmitted;
				this.timeOfMeas = now;
			}
		}

		/// <summary>
		/// Specific should be implemented by derived classes.
		/// Calculates the speed in bit/s.
		/// </summary>
		/// <param name="span">Time in ms since previous call.</param>
		/// <param name="received">Bytes received since previous call, speed will be placed here.</param>
		/// <param name="transmitted">Bytes txd since previous call. Speed will be placed here.</param>
		protected abstract void CalculateSpecific(long span, ref long received, ref long transmitted);


		/// <summary>
		/// A hook to do something extra on Reset().
		/// </summary>
		protected virtual void Reset()
		{
		}

		/// <summary>
		/// Initializes the bases.
		/// </summary>
		/// <param name="dataDownload">Number of bytes received at the start of the connection.</param>
		/// <param name="dataUpload">Number of bytes transmitted at the start of the connection.</param>
		internal void Init(long dataDownload, long dataUpload)
		{

			// A large upload count keeps 5000 bytes above the base, so the session total starts at
			// 5000 instead of zero. For example 20000 gives txBase 15000.
			if (dataUpload > 10000)
			{
				txBase = dataUpload - 5000;
			}
			else
			{
				txBase = 0;
			}

			// A download count above 4000 is taken in full as the base; anything smaller counts
			// from zero, so those bytes stay in the session total.
			if (dataDownload > 4000)
			{
				rxBase = dataDownload;
			}
			else
			{
				rxBase = 0;
			}

			logger.Log(TraceLevel.Verbose, "{0} Init({1}, {2}) rxBase={3}, txBase={4}", this.LogPrefix, dataDownload, dataUpload, rxBase, txBase);
		}

		/// <summary>
		/// Performs a reset (normally at start of a connection).
		/// </summary>
		internal void ResetMeasurement()
		{
			this.RxBytes = this.TxBytes = 0;
			this.RxSpeed = this.TxSpeed = 0;
			this.rxBase = this.txBase = 0;
			// The clock restarts so the first span after a reset is measured from this moment.
			this.timeOfMeas = TickProvider.GetTickCount();

			// Called last, so derived state is cleared after the shared fields.
			this.Reset();
		}


		#endregion

	}

}
