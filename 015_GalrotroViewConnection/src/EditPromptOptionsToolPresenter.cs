using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.View.Connection
{
    /// <summary>
    /// This class controls whether the Edit Prompt options tool should be displayed or not.
    /// </summary>
    internal sealed class EditPromptOptionsToolPresenter
    {
        private readonly IGroup group;
        private readonly IPromptsModel model;

        public EditPromptOptionsToolPresenter(IGroup group, IPromptsModel model)
        {
            this.group = group;
            this.model = model;

            // Visibility follows the model for the lifetime of the model; the handler is never
            // detached.
            this.model.ShouldPromptOptionsBeDisplayedChanged += () => UpdateToolVisibility();
            // Applies the current value at once, since the event only fires on later changes.
            this.UpdateToolVisibility();
        }

        private void UpdateToolVisibility()
        {
            this.group.Visible = this.model.ShouldPromptOptionsBeDisplayed;
        }
    }
}
