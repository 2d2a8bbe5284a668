/*
 * Indexes for device string values. MaxStrings is 21, one past the highest index 20. DeviceDll and
 * DeviceFeatures share 16, and NicInstanceId and ConstantSettings share 9, so each pair compares
 * equal and ToString may print either name.
 */
namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    public enum WanDevStrings
    {
        DriverDate = 5,
        HardwareId = 2,
        MaxStrings = 21,
        DeviceMbapiDrivers = 20,
        DeviceFeaturesByModel = 19,
        DeviceMatchParent = 18,
        DeviceDepends = 17,
        DeviceDll = 16,
        DeviceFeatures = 16,
        DevicePhoneNum = 15,
        DeviceImeiEsn = 14,
        DeviceRevDate = 13,
        DeviceRevision = 12,
        DeviceModel = 11,
        DeviceManufacturer = 10,
        NicInstanceId = 9,
        ConstantSettings = 9,
        ParentInstanceId = 8,
        DriverDesc = 7,
        DeviceInstanceId = 6,
        DriverVer = 4,
        CommPort = 3,
        DriverName = 1,
        FriendlyName = 0
    }
}
