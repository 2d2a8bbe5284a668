/*
 * These are bit flags with one power of two each, so several callback states combine in one value
 * and test separately, and None is zero.
 */
using System;

namespace QUALALIA.ConnectionServices
{
    [Flags]
    internal enum CallbackState
    {
        None = 0,
        CardDetected = 1,
        CardLocked = 2,
        NetworkAvailable = 4,
        NoService = 8,
        DeviceInfoReady = 16,
        NetworkAvailableAutoReconnect = 32,
        Connected = 64,
        WanSdkDisabled = 128,
        CardUnstable = 256,
        FirstNetworkAvailableRecd = 512,
    }
}
