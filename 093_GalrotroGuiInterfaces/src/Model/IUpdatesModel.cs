using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
    /// <summary>
    /// Model of the updates options page.
    /// </summary>
    public interface IUpdatesModel : IOptionsModel
    {
        /// <summary>
        /// Automatic update mode; CheckUpdatesNow starts a check regardless of it.
        /// </summary>
        UpdateMode Updates { get; set; }

        void CheckUpdatesNow();
    }
}
