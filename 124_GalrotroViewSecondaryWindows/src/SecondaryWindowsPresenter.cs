namespace Galrotro.View.SecondaryWindows
{
    #region Namespace list

    using Gui.Interfaces.Common;
    using Gui.Interfaces.Enums;
    using Gui.Interfaces.Model;
    using Gui.Interfaces.View;

    #endregion Namespace list

    /// <summary>
    /// Holds the model and view it is constructed with; neither can be replaced afterwards.
    /// </summary>
    internal class SecondaryWindowsPresenter
    {
        #region Private fields

        private readonly ISecondaryWindowsModel model;
        private readonly ISecondaryWindowsView view;

        #endregion Private fields
    }
}
