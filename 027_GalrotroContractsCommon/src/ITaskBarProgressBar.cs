/*
 * Progress bar calls. InitProgressbar takes a window handle and an int id, SetProgressbar takes
 * maximum and current values, and DeinitProgressbar ends it.
 */
using System;

namespace Galrotro.Contracts.Common
{
    public interface ITaskBarProgressBar : ITaskBarRemoteAccess
    {
        void InitProgressbar(IntPtr handle, int appId);

        void DeinitProgressbar();

        void SetProgressbar(int maxValue, int currentValue);
    }
}
