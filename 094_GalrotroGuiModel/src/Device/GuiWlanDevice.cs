using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.LogEngine;
using IGuiDevice = Galrotro.Core.Contracts.IGuiDevice;

namespace Galrotro.Gui.Model.Device
{
    /// <summary>
    /// Implementation of IGuiWlanDevice for internal use.
    /// </summary>
    internal class GuiWlanDevice : IGuiWlanDevice
    {
        /// <summary>
        /// Device Name
        /// </summary>
        public string Name { get; private set; }


        /// <summary>
        /// Describes the device by its name alone, so "Wi-Fi" gives "[Name=Wi-Fi]".
        /// </summary>
        public override string ToString()
        {
            // A null name is formatted as empty text, giving "[Name=]", so this never throws.
            return string.Format("[Name={0}]", Name);
        }


        /// <summary>
        /// ctor
        /// </summary>
        internal GuiWlanDevice(string deviceName)
        {
            // Stored as given with no check; the private setter keeps it unchanged after
            // construction.
            Name = deviceName;
        }
    }
}
