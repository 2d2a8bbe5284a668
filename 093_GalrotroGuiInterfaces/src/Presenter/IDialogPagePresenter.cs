using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Presenter
{
    /// <summary>
    /// Presenter for dialog pages.
    /// </summary>
    public interface IDialogPagePresenter : IPresenter
    {
        /// <summary>
        /// Initializes the view.
        /// </summary>
        void Init();

        /// <summary>
        /// Handles the DialogResult.OK.
        /// </summary>
        void DialogResultOk();

        /// <summary>
        /// Gets a value indicating whether this tab/entry is available.
        /// </summary>
        /// <value><c>true</c> if this tab is available; otherwise, <c>false</c>.</value>
        bool IsAvailable { get; }

        /// <summary>
        /// Gets the options model.
        /// </summary>
        /// <value>The options model.</value>
        IOptionsModel OptionsModel { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <remarks>
        /// Must equal IModule.Name to ensure a correct redirection.
        /// (IModule of business logic gets IModelView of same name)
        /// </remarks>
        /// <value>The name.</value>
        string Name { get; }

        /// <summary>
        /// Gets a value indicating whether GUI should be restarted.
        /// </summary>
        /// <value><c>true</c> if restart is needed; otherwise, <c>false</c>.</value>
        bool Restart { get;}
    }
}
