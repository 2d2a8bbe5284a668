namespace Galrotro.CommonDialogs
{
    using Gui.Interfaces.Model;
    using Gui.Interfaces.View;

    /// <summary>
    /// Joins the common dialogs model to its view: every dialog the model asks for (help, exception,
    /// question, message, modal form visibility) is shown by the view.
    /// </summary>
    internal class CommonDialogsPresenter
    {
        private readonly ICommonDialogsModel model;
        private readonly ICommonDialogsView view;

        internal CommonDialogsPresenter(ICommonDialogsModel model, ICommonDialogsView view)
        {
            this.model = model;
            this.view = view;

            model.OwnNumberHelpShouldBeDisplayed += view.DisplayOwnNumberHelp;
            model.HelpShouldBeDisplayed += view.DisplayHelp;
            model.ExceptionShouldBeDisplayed += view.DisplayException;
            model.QuestionShouldBeDisplayed += view.DisplayQuestion;
            model.ModalFormVisibilityShouldBeChanged += view.ChangeModalFormVisibility;
            model.MessageShouldBeDisplayed += view.DisplayMessage;
        }
    }
}
