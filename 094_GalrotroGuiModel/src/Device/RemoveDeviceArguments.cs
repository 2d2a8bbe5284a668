/*
 * Carries the device name and owner form to a remove-device dialog and exposes a result object for
 * the dialog to fill in; the result is created in the constructor, so it is never null.
 */
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Device
{
    internal class RemoveDeviceArguments : IRemoveDeviceArguments
    {
        public string DeviceName
        {
            get; private set;
        }

        public Form Owner
        {
            get; private set;
        }

        public IRemoveDeviceResult Result
        {
            get; private set;
        }
        
        internal RemoveDeviceArguments(string deviceName, Form owner)
        {
            DeviceName = deviceName;
            Owner = owner;
            Result = new RemoveDeviceResult();
        }
    }
}
