using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Interfaces
{
   /// <summary>
   /// The layer-one handlers that one device SDK offers (JALNETIA, legacy), so the factory can serve
   /// them and swap the SDK underneath.
   /// </summary>
   public interface ISdkAbstractionLevel
   {
      IL1AtCommands AtCommands { get; }
      IL1UssdCommands UssdCommands { get; }
      IL1MobileDeviceAccess MobileDeviceAccess { get; }
      IL1PhonebookHandler PhonebookHandler { get; }
      IL1SmsHandler SmsHandler { get; }
   }
}
