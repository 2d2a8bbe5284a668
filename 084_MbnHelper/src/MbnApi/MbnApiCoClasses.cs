namespace MbnApi
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interface of the interface manager, in the form the type library import gives it:
    /// the default interface under the coclass's name, created through MbnInterfaceManagerClass.
    /// </summary>
    [ComImport, Guid("DCBBBAB6-201B-4BBB-AAEE-338E368AF6FA"), CoClass(typeof(MbnInterfaceManagerClass))]
    public interface MbnInterfaceManager : IMbnInterfaceManager
    {
    }

    /// <summary>
    /// Coclass interface of the connection manager, created through MbnConnectionManagerClass.
    /// </summary>
    [ComImport, Guid("DCBBBAB6-201D-4BBB-AAEE-338E368AF6FA"), CoClass(typeof(MbnConnectionManagerClass))]
    public interface MbnConnectionManager : IMbnConnectionManager
    {
    }

    /// <summary>
    /// Coclass interface of the connection profile manager, created through
    /// MbnConnectionProfileManagerClass.
    /// </summary>
    [ComImport, Guid("DCBBBAB6-200F-4BBB-AAEE-338E368AF6FA"), CoClass(typeof(MbnConnectionProfileManagerClass))]
    public interface MbnConnectionProfileManager : IMbnConnectionProfileManager
    {
    }

    /// <summary>
    /// Coclass interface of the device services manager, created through
    /// MbnDeviceServicesManagerClass.
    /// </summary>
    [ComImport, Guid("20A26258-6811-4478-AC1D-13324E45E41C"), CoClass(typeof(MbnDeviceServicesManagerClass))]
    public interface MbnDeviceServicesManager : IMbnDeviceServicesManager
    {
    }
}
