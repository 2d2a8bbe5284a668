namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Capabilities a device reports: its classes, maker, model, firmware and IMEI (DeviceId).
    /// </summary>
    public interface IMbbDeviceCapabilities
    {
        MbbCellularClass CellularClass { get; }
        MbbVoiceClass VoiceClass { get; }
        MbbDataClass DataClass { get; }
        string CustomDataClass { get; }
        MbbBandClass GsmBandClass { get; }
        MbbBandClass CdmaBandClass { get; }
        string CustomBandClass { get; }
        MbbSmsCaps SmsCaps { get; }
        MbbCtrlClass ControlCaps { get; }
        string DeviceId { get; }
        string Manufacturer { get; }
        string Model { get; }
        string FirmwareInfo { get; }
    }
}
