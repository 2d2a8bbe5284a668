/*
 * Contract for a position source. Start and Stop report their outcome through Started and Stopped,
 * and positions and GPS states arrive through events and matching properties.
 */
using System;

namespace Galrotro.DeviceAccess.Contracts
{
    public enum L1GpsState
    {
        NoGpsInSdk,
        Off,
        OnNoFix,
        OnFix,
        OnNotResponding,

        // Names the core uses
        Sleeping = 5,
        /// <summary>
        /// An alias shares the value it names, so Searching equals OnNoFix (2), and a switch cannot
        /// have a case for both.
        /// </summary>
        Searching = OnNoFix,
        Connected = OnFix,
    }

    public interface IL1LocationHandler
    {
        event Action<Boolean> Started;
        event Action<Boolean> Stopped;
        event Action<Boolean> UpdateDifferenceSet;

        event Action<IL1Position> PositionChanged;
        event Action<L1GpsState> StateChanged;

        // Methods

        void Start();
        void Stop();

        void SetUpdateDifference(Double difference);

        // Properties

        IL1Position Position { get; }
        L1GpsState State { get; }

        Double UpdateDifference { get; }
    }
}
