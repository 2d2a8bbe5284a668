/*
 * Defines the entry point that starts, stops, pauses and resumes device handling and selects a
 * device by instance id. Its methods return void and take a caller state object, so results come
 * back through the On events, which pair device descriptions or an IJalnetiaDevice with an
 * IJalnetiaRequestResult.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.Jalnetia.Contracts
{
    public interface IJalnetiaManager
    {
        #region Methods

        void Start(object state);
        void Start(string deviceInstanceId, object state);
        void Stop(object state);
        void Pause(object state);
        void Resume(object state);
        void SelectDevice(string deviceInstanceId, object state);
        void GetDeviceDescriptions(object state);

        #endregion

        #region Events

        event JalnetiaActionWithResult<IList<IJalnetiaDeviceDescription>> OnStart;
        event JalnetiaActionWithResult<IList<IJalnetiaDeviceDescription>> OnGetDeviceDescriptions;
        event JalnetiaActionWithResult<IJalnetiaDevice> OnDeviceSelected;
        event Action<IJalnetiaRequestResult> OnStop;
        event Action<IJalnetiaRequestResult> OnPause;
        event JalnetiaActionWithResult<IJalnetiaDevice> OnResume;

        #endregion

        #region Properties

        Version ContractsVersion { get; }
        #endregion
    }
}
