using Galrotro.Base.Contracts;

namespace Galrotro.Gui.Interfaces.View
{
    /// <summary>
    /// The options page for the automatic updates.
    /// </summary>
    public interface IUpdatesView : IView
    {
        /// <summary>
        /// The user asks for an update check now.
        /// </summary>
        event MisaliaAction CheckUpdatesNow;

        UpdateMode Updates { get; set; }
    }
}
