/*
 * Four success kinds; NoError is 0 and so the default.
 */
namespace Galrotro.Core.Internals.ServiceManager
{
   internal enum WisprSuccessType
   {
      NoError,
      LoginSucceeded,
      AuthenticationPending,
      LogoffSucceeded,
   }
}
