/*
 * Three override choices; DoNotOverride is 0 and so the default.
 */
namespace Galrotro.Core.Internals.ServiceManager
{
   internal enum AbcOverrideType
   {
      DoNotOverride,
      OverrideOnAnyWlanAction,
      OverrideOnWlanDisconnect,
   }
}
