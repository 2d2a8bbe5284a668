/*
 * Declares a two-value distance unit choice and four GPS LED image states, each with an explicit
 * integer value.
 */
namespace RalnoRen
{
     public enum DistanceUnit
     {
          Miles = 0,
          Kilometres = 1,
     }

     public enum GPSLedsImage
     {
          GpsDeviceNotFound = 0,
          GpsDeviceDisabled = 1,
          GpsDeviceAquiringFix = 2,
          GpsDeviceAquiredFix = 3,
     }
}
