namespace Galrotro.Data
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Class naming it device might be confusing
    /// However, it identifies the hardware identification of the connected Mobile Broadband device
    /// </summary>
    [Serializable]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public sealed class Device
    {
        /// <summary>
        /// Gets or sets the name of this device
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the unique identification of this device
        /// </summary>
        public string IMEI { get; set; }
        /// <summary>
        /// Gets or sets the type of this device
        /// Use <see cref="DeviceType"/>
        /// </summary>
        public DeviceType Type { get; set; }
        /// <summary>
        /// Current firmware version running on this device
        /// </summary>
        public string FirmwareVersion { get; set; }
        /// <summary>
        /// Current driver version running on the system
        /// </summary>
        public string DriverVersion { get; set; }
        /// <summary>
        /// Gets or sets the hardware manufacturer of this device
        /// </summary>
        public string Manufacturer { get; set; }
        /// <summary>
        /// Gets or sets the hardware model of this device
        /// </summary>
        public string Model { get; set; }
        /// <summary>
        /// Gets or sets whether this device is the default device
        /// </summary>
        public bool IsDefault { get; set; }
        /// <summary>
        /// Is this device the one we're actually using at the moment?
        /// </summary>
        public bool IsCurrent { get; set; }
        /// <summary>
        /// Gets or sets the activity status of this device
        /// Use <see cref="ActivityMode"/>
        /// </summary>
        public ActivityMode ActivityStatus { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public Device()
        {
        }

        /// <summary>
        /// Should be used for debugging only
        /// </summary>
        /// <returns>Compact printout of Device</returns>
        public override string ToString()
        {
            // Concatenating a null string property adds nothing, so a missing Name, IMEI, version,
            // maker or model leaves its label followed directly by the next separator. Type and
            // ActivityStatus are enum values and the flags are bools, so they never print as
            // empty. Environment.NewLine splits the output into three lines, and the second and
            // third lines start with a space so they read as continuations. For example, a default
            // device with Name "X" and nothing else set gives "N X;IMEI=;Type=" plus the Type
            // value on the first line, then " FW=;Driver=;Man=;Model=;Def=False", then "
            // Cur=False;Act=" plus the ActivityStatus value.
            return "N "
                + Name
                + ";IMEI="
                + IMEI
                + ";Type="
                + Type.ToString()
                + Environment.NewLine
                + " FW="
                + FirmwareVersion
                + ";Driver="
                + DriverVersion
                + ";Man="
                + Manufacturer
                + ";Model="
                + Model
                + ";Def="
                + IsDefault.ToString()
                + Environment.NewLine
                + " Cur="
                + IsCurrent.ToString()
                + ";Act="
                + ActivityStatus.ToString();
        }
    }
}
