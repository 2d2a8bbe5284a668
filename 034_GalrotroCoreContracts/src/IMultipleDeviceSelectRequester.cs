/*
 * A requester raises an event that hands out a list of device names with a settable selected
 * index, for a selection dialog to fill in.
 */
using System;
using System.Collections.Generic;

// ReSharper disable CheckNamespace
namespace Galrotro.Core.Contracts
{
// ReSharper restore CheckNamespace
    public interface IMultiDeviceSelectRequestData
    {
        int SelectedIndex { get; set; }
        IList<string> DeviceNames { get; }
    }

    public interface IMultipleDeviceSelectRequester
    {
        event Action<IMultiDeviceSelectRequestData> selectDeviceDialogRequest;
    }
}
