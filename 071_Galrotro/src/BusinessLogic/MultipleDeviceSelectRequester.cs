/*
 * Raises a static event so that a subscriber, such as a dialog, can let the user pick one of
 * several device names, then returns the chosen index.
 */
using System;
using Galrotro.Core.Contracts;
using System.Collections.Generic;

namespace Galrotro.BusinessLogic
{
  internal class MultipleDeviceSelectRequester : IMultipleDeviceSelectRequester
  {
    /// <summary>
    /// The public event wraps a static backing event, so every instance shares the same
    /// subscribers.
    /// </summary>
    public event Action<IMultiDeviceSelectRequestData> selectDeviceDialogRequest
    {
      add    { mySelectDeviceDialogRequest += value; }
      remove { mySelectDeviceDialogRequest -= value; }
    }

    internal int RequestMultipleDeviceSelectDialog(IList<string> deviceNames)
    {
      IMultiDeviceSelectRequestData data = new MultiDeviceSelectRequestData(deviceNames);

      // Copying the delegate to a local keeps the null check and the call on the same delegate,
      // even if a handler is removed in between.
      Action<IMultiDeviceSelectRequestData> handler = mySelectDeviceDialogRequest;
      if (handler == null)
      {
        // Returns -1 when no one is subscribed.
        return -1;
      }
      handler(data);
      // Returns whatever SelectedIndex the handlers left on the data after they finish.
      return data.SelectedIndex;
    }

    private static event Action<IMultiDeviceSelectRequestData> mySelectDeviceDialogRequest;
  }
}
