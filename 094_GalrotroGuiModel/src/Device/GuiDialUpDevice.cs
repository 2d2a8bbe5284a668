using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.LogEngine;
using IGuiDevice = Galrotro.Core.Contracts.IGuiDevice;

namespace Galrotro.Gui.Model.Device
{
    /// <summary>
    /// Implementation of IGuiDialUpDevice for internal use.
    /// </summary>
    internal class GuiDialUpDevice : IGuiDialUpDevice 
    {
        /// <summary>
        /// Device Name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Describes the device by its name alone, in square brackets, so "COM3" gives
        /// "[Name=COM3]".
        /// </summary>
        public override string ToString()
        {
            // A null name is formatted as empty text, giving "[Name=]", so this never throws.
            return string.Format("[Name={0}]", Name);
        }


        /// <summary>
        /// ctor
        /// </summary>
        internal GuiDialUpDevice(string deviceName)
        {
            // The name is fixed here and the private setter keeps it unchanged afterwards; no
            // check is made, so null or empty names are stored as given.
            Name = deviceName;
        }
    }
}
