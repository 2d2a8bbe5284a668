using System;
using System.Timers;

namespace RalnoRen
{
    /// <summary>
    /// Runs the observer's status check at a fixed interval on a timer thread; the next check is timed from the end
    /// of the last, so checks never overlap.
    /// </summary>
    internal class StatusCheckScheduler : IDisposable
    {
        private const int CheckIntervalMilliseconds = 5000;

        private readonly IStatusCheckScheulderObserver _observer;
        private readonly Timer _timer;

        internal StatusCheckScheduler(IStatusCheckScheulderObserver observer)
        {
            _observer = observer;
            _timer = new Timer(CheckIntervalMilliseconds) { AutoReset = false };
            _timer.Elapsed += TimerElapsed;
        }

        internal void StartMonitoring()
        {
            _timer.Start();
        }

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            _observer.CheckStatus();
            _timer.Start();
        }

        public void Dispose()
        {
            _timer.Elapsed -= TimerElapsed;
            _timer.Stop();
            _timer.Dispose();
        }
    }
}
