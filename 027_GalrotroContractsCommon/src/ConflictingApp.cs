/*
 * Pairs an application string with a flag recording whether its conflict has been resolved.
 */
namespace Galrotro.Contracts.Common
{
    #region Structs
    public struct ConflictingApp
    {
        public bool Resolved;
        public string Application;

        public ConflictingApp(string application, bool resolved)
        {
            Resolved = resolved;
            Application = application;
        }
    }
    #endregion
}
