/*
 * Reports the WLAN service's ServiceControllerStatus and raises an argument-less event when that
 * status changes, so handlers must read the property to get the new value.
 */
using System;
using System.ServiceProcess;

namespace Galrotro.Base.Contracts
{
    public interface IL0PrerequisiteTracking
    {
        ServiceControllerStatus WlanServiceStatus { get; }
        event Action WlanServiceStatusChanged;
    }
}
