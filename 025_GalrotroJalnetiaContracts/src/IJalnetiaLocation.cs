using System;

namespace Galrotro.Jalnetia.Contracts
{
    /// <summary>
    /// GPS access; Start and Stop complete through OnStart and OnStop.
    /// </summary>
    public interface IJalnetiaLocation
    {
        //Properties

        /// <summary>
        /// Location data
        /// </summary>
        IJalnetiaPosition Position { get; }

        /// <summary>
        /// GPS state
        /// </summary>
        JalnetiaGpsState State { get; }

        /// <summary>
        /// Geographic difference between old position and new position
        /// </summary>
        double UpdateDifference { get; }

        //Methods

        /// <summary>
        /// Activate data sensor
        /// </summary>
        /// <param name="state"></param>
        void Start(object state);

        /// <summary>
        /// De-activate data sensor.
        /// </summary>
        /// <param name="state"></param>
        void Stop(object state);

        /// <summary>
        /// Set update difference
        /// </summary>
        /// <param name="difference"></param>
        /// <param name="state"></param>
        void SetUpdateDifference(double difference, object state);

        //Events
        event Action<IJalnetiaRequestResult> OnStart;

        event Action<IJalnetiaRequestResult> OnStop;

        event Action<IJalnetiaRequestResult> OnSetUpdateDifference;

        event Action<JalnetiaGpsState> OnStateChange;

        /// <summary>
        /// Position updates carry a tick count for when they were received.
        /// </summary>
        event JalnetiaActionWithTicks<IJalnetiaPosition> OnPositionChange;
    }
}
