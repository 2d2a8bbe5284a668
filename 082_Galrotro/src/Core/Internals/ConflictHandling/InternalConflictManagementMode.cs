/*
 * Conflict handling modes numbered 0 to 5, where None is the zero and default value.
 */
namespace Galrotro.Core.Internals.ConflictHandling
{
    internal enum InternalConflictManagementMode
    {
        None = 0,
        Deactivate = 1,
        Ignore = 2,
        Notify = 3,
        AskUser = 4,
        AskUserAfterRestartOrResume = 5
    }
}
