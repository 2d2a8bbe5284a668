/*
 * Turns calls from the logic side into events, so callers never hold a reference to a form or
 * dialog. The class keeps no state besides the subscriber lists of its events, and each method
 * returns only after every handler has run.
 */
namespace Galrotro.Gui.Model.CommonDialogs
{
    using System;
    using System.Windows.Forms;

    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;

    /// <summary>
    /// Event hub between the logic models and the common dialogs view (help, exception, question,
    /// message, modal form visibility): each Display or Change method only raises the matching event,
    /// which 072's CommonDialogsPresenter joins to the view.
    /// </summary>
    internal class CommonDialogsModel : ICommonDialogsModel
    {
        public event Action<Control, string, string> OwnNumberHelpShouldBeDisplayed;

        public event Action<Control, string, string> HelpShouldBeDisplayed;

        public event Action<Exception> ExceptionShouldBeDisplayed;

        public event Action<IDisplayQuestionArguments> QuestionShouldBeDisplayed;

        public event Action<bool> ModalFormVisibilityShouldBeChanged;

        public event Action<IDisplayMessageArguments> MessageShouldBeDisplayed;

        public void DisplayOwnNumberHelp(Control owner, string url, string parameter)
        {
            // The delegate is copied into a local before the null test. An unsubscribe on another
            // thread between the test and the call then cannot leave a null to invoke. Every
            // method below uses the same pattern.
            Action<Control, string, string> handler = OwnNumberHelpShouldBeDisplayed;
            // With no subscriber the call does nothing, so help requests, exceptions, questions
            // and messages are dropped until the view side has attached.
            if (handler != null)
            {
                handler(owner, url, parameter);
            }
        }

        public void DisplayHelp(Control owner, string url, string parameter)
        {
            Action<Control, string, string> handler = HelpShouldBeDisplayed;
            if (handler != null)
            {
                handler(owner, url, parameter);
            }
        }

        public void DisplayException(Exception ex)
        {
            Action<Exception> handler = ExceptionShouldBeDisplayed;
            if (handler != null)
            {
                // Handlers run synchronously on the caller's thread, so an exception thrown by a
                // handler comes back to whoever called DisplayException.
                handler(ex);
            }
        }

        public void DisplayQuestion(IDisplayQuestionArguments arguments)
        {
            Action<IDisplayQuestionArguments> handler = QuestionShouldBeDisplayed;
            if (handler != null)
            {
                handler(arguments);
            }
        }

        public void ChangeModalFormVisibility(bool formShouldBeVisible)
        {
            Action<bool> handler = ModalFormVisibilityShouldBeChanged;
            if (handler != null)
            {
                // With several subscribers, each is called in the order in which it subscribed.
                handler(formShouldBeVisible);
            }
        }

        public void DisplayMessage(IDisplayMessageArguments arguments)
        {
            Action<IDisplayMessageArguments> handler = MessageShouldBeDisplayed;
            if (handler != null)
            {
                handler(arguments);
            }
        }
    }
}
