/*
 * Declares the requests for the common dialogs: help, own-number help, exceptions, questions,
 * messages and modal form visibility. Each Display or Change method has a matching event whose
 * Action takes the same argument types. A view can subscribe to these events to present the
 * dialog. Adding a dialog kind means adding both halves.
 */
using System;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface ICommonDialogsModel
  {
    event Action<Control, string, string> OwnNumberHelpShouldBeDisplayed;
    void DisplayOwnNumberHelp(Control owner, string url, string parameter);

    event Action<Control, string, string> HelpShouldBeDisplayed;
    void DisplayHelp(Control owner, string url, string parameter);

    event Action<Exception> ExceptionShouldBeDisplayed;
    void DisplayException(Exception ex);

    event Action<IDisplayQuestionArguments> QuestionShouldBeDisplayed;
    void DisplayQuestion(IDisplayQuestionArguments arguments);

    event Action<bool> ModalFormVisibilityShouldBeChanged;
    void ChangeModalFormVisibility(bool formShouldBeVisible);

    event Action<IDisplayMessageArguments> MessageShouldBeDisplayed;
    void DisplayMessage(IDisplayMessageArguments arguments);
  }
}
