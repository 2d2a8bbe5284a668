using Galrotro.Contracts.Common;
using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Model
{
    // Model for tool "Updates" - Abstract UpdateTool
    public interface IUpdatesModel : IOptionsModel
    {
        /// <summary>
        /// Automatic update mode; CheckUpdatesNow starts a check regardless of it.
        /// </summary>
        UpdateMode Updates { get; set; }   // Setting for the automatic information update: UpdateMode is specified in Enum
        void CheckUpdatesNow();                                     // Start update check
    }
}
