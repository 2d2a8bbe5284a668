using System.Windows.Forms;

namespace Galrotro.Contracts.Presenter
{
    /// <summary>
    /// Base contract for a presenter whose view is one Windows Forms control.
    /// </summary>
    public interface IPresenter
    {
        /// <summary>
        /// Source of the presenter's view
        /// </summary>
        Control ContentControl{ get; }

        /// <summary>
        /// Flag which indicates whether the presenter is active or not 
        /// </summary>
        bool IsActive { get; set; }

        /// <summary>
        /// Display name of the presenter
        /// </summary>
        string DisplayName { get;}
    }
}
