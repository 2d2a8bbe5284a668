/*
 * Three parameter choices; None is 0 and so the default.
 */
namespace Galrotro.Core.Internals.ServiceManager
{
   internal enum QosParamType
   {
      None,
      BackUpSrv,
      MainSrv,
   }
}
