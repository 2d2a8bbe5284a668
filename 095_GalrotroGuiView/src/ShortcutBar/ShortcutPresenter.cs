using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.Gui.View.ShortcutBar
{
    /// <summary>
    /// Fills a shortcut bar with the programs placed on it and starts the program the user picks
    /// there. Each window's shortcut bar gets a presenter of its own over the same program model.
    /// </summary>
    internal sealed class ShortcutPresenter
    {
        private readonly IShortcutBarView view;
        private readonly IProgramModel model;

        internal ShortcutPresenter(IShortcutBarView view, IProgramModel model)
        {
            this.view = view;
            this.model = model;

            view.StartProgram += model.OnStartProgram;
            model.ProgramListUpdated += UpdateShortcutsBar;
            model.ProgramAdded += UpdateShortcutsBar;
            model.ProgramDeleted += UpdateShortcutsBar;
            model.ShowAsShortcutChanged += UpdateShortcutsBar;
            model.ProgramUpdated += program => UpdateShortcutsBar();
            model.TooltipChanged += program => UpdateShortcutsBar();

            UpdateShortcutsBar();
        }

        private void UpdateShortcutsBar()
        {
            view.UpdateShortcutsBar(model.GetVisibleProgramsFor(L0Destination.ShortcutBar));
        }
    }
}
