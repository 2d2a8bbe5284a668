/*
 * Bearer kinds with fixed numbers 0 to 5; Unknown is 0, so a default value reads as Unknown.
 */
namespace Galrotro.Core.Internals.ServiceManager
{
   internal enum AbcBearerType
   {
      Unknown = 0,
      Lan                    = 1,
      PreferredWlan          = 2,
      OtherWlan              = 3,
      Wwan                   = 4,
      WebSessions            = 5,
   }
}
