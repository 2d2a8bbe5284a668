using RegistryAccess;

namespace Galrotro.Data.LocationTools
{
    /// <summary>
    /// MyLocation's caller key for the positioning API, as its installation leaves it under HKLM
    /// software\galrotro\MyLocation (value positioningApiKey); empty where none is installed.
    /// </summary>
    public static class MisaliaLocationKeyGenerator
    {
        public static string GetKey()
        {
            return RegistryReader.ReadLocalMachineRegKey(RegistryKeys.MyLocationSubkey, RegistryKeys.MyLocationPositioningApiKey);
        }
    }
}
