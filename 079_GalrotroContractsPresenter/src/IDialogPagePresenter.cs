using System.Windows.Forms;

namespace Galrotro.Contracts.Presenter
{
    /// <summary>
    /// Adds dialog page lifecycle hooks to the shared view, active flag and display name.
    /// </summary>
    public interface IDialogPagePresenter : IPresenter
    {
        /// <summary>
        /// Init the assigned view to represent the model data. 
        /// Call this method before openning the window.
        /// </summary>
        void Init();

        /// <summary>
        /// Use this method to do something right after the assigned view gets the DialogResult.Ok value.
        /// For example: Put some code into this method to save some model data if needed.
        /// </summary>
        void DialogResultOk();

        /// <summary>
        /// Check this property to get available state of the associated control. 
        /// If this property has a false value you should not use this object because it could produce exceptions.
        /// </summary>
        bool IsAvailable { get;}

        /// <summary>
        /// Check this property to get Name of the associated control. 
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Set this property true if the dialog result goes for restart operation.
        /// </summary>
        bool Restart { get; } 
    }
}
