/*
 * Declares the minimal contract every device exposes: an identifier string and a name string.
 */
namespace Galrotro.DeviceAccess.Interfaces
{
   internal interface IDevice
   {
      string Id { get; }

      string Name { get; }
   }
}
