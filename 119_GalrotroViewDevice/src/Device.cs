/*
 * Holds a device's name and type for display. Both are set once in the constructor, and IsCurrent
 * starts false with no way to change it from outside the class.
 */
using System;
using Galrotro.Core.Contracts;
using Galrotro.Data;

namespace Galrotro.View.Device
{
  /// <summary>
  /// Represents a device for the GUI.
  /// </summary>
  internal sealed class Device : IGuiDevice
  {
    internal Device( DeviceType deviceType, string title )
    {
      DeviceType = deviceType;
      Name = title;
      IsCurrent = false;
    }

    public String Name { get; private set; }
    public DeviceType DeviceType { get; private set; }
    public bool IsCurrent { get; private set; }

    public override String ToString()
    {
      // For example, a Gsm device titled Modem gives Name=Modem;Type=Gsm;Current=False.
      return $"Name={this.Name};Type={this.DeviceType};Current={this.IsCurrent.ToString()}";
    }
  }
}
