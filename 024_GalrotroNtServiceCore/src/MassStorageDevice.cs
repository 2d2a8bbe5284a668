/*
 * Immutable record of one mass storage instance: its id, its handle, and the conversion type with
 * its parameter. CurrentDeviceInformation finds entries by handle when adding or querying a
 * conversion, and by id when removing.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.NtService.Core
{
    internal class MassStorageDevice
    {
        public string InstanceId { get; private set; }

        public int InstanceHandle { get; private set; }

        public L0DeviceInstanceConversionType ConversionType { get; private set; }

        public string ConversionParameter { get; private set; }

        internal MassStorageDevice(string instanceId, int instanceHandle, L0DeviceInstanceConversionType conversionType, string conversionParameter)
        {
            this.InstanceId = instanceId;
            this.InstanceHandle = instanceHandle;
            this.ConversionType = conversionType;
            this.ConversionParameter = conversionParameter;
        }
    }
}
