/*
 * Contract whose UpdateFrom takes a main connection, with read-only mode, visibility, text and
 * special state.
 */
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.View.Shared
{
    public interface ILinkUpdateStrategy
    {
        void UpdateFrom(IMainConnection connection);
        ServiceType Mode { get; }
        bool Visible { get; }
        string Text { get; }
        SpecialState SpecialState { get; }
    }
}
