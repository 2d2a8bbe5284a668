/*
 * Holds one device's identity, versions, role flags and activity state as plain settable
 * properties, with no checks on any value; the attributes make it serializable and late-bound from
 * COM.
 */
namespace Galrotro.Data
{
    using System;
    using System.Runtime.InteropServices;

    [Serializable]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public sealed class Device
    {
        public ActivityMode ActivityStatus { get; set; }

        public string DriverVersion { get; set; }

        public string FirmwareVersion { get; set; }

        public string IMEI { get; set; }

        public bool IsCurrent { get; set; }

        public bool IsDefault { get; set; }

        public string Manufacturer { get; set; }

        public string Model { get; set; }

        public string Name { get; set; }

        public DeviceType Type { get; set; }

        public override string ToString()
        {
            // Concat turns each item into text, so enums and bools print by name, such as
            // Def=True, and a null property adds nothing; the two NewLine breaks split the output
            // over three lines.
            return string.Concat(new object[] { "N ", this.Name, ";IMEI=", this.IMEI, ";Type=", this.Type, Environment.NewLine, " FW=", this.FirmwareVersion, ";Driver=", this.DriverVersion, ";Man=", this.Manufacturer, ";Model=", this.Model, ";Def=", this.IsDefault, Environment.NewLine, " Cur=", this.IsCurrent, ";Act=", this.ActivityStatus });
        }
    }
}
