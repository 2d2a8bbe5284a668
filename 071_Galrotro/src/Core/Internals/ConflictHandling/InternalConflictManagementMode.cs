/*
 * Six conflict handling modes; None is 0, so an unset value means None.
 */
namespace Galrotro.Core.Internals.ConflictHandling
{
   internal enum InternalConflictManagementMode
   {
      None,
      Deactivate,
      Ignore,
      Notify,
      AskUser,
      AskUserAfterRestartOrResume,
   }
}
