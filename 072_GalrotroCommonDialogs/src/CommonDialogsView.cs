namespace Galrotro.CommonDialogs
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using Gui.Interfaces.Common;
    using Gui.Interfaces.View;
    using Notifications;

    /// <summary>
    /// Shows the common dialogs that the model asks for through DisplayMessages: help topics, the
    /// exception report, questions, messages; and hides or shows the open progress windows around them.
    /// </summary>
    internal class CommonDialogsView : ICommonDialogsView
    {
        public void DisplayOwnNumberHelp(Control owner, string url, string parameter)
        {
            DisplayMessages.ShowOwnNumberHelp(owner, url, HelpNavigator.Topic, parameter);
        }

        public void DisplayHelp(Control owner, string url, string parameter)
        {
            DisplayMessages.ShowHelp(owner, url, HelpNavigator.Topic, parameter);
        }

        public void DisplayException(Exception ex)
        {
            DisplayMessages.ReportError(ex);
        }

        /// <summary>
        /// Two fixed buttons: yes or no. Three variable buttons: the first two answer yes or no, the
        /// third (cancel) leaves no answer.
        /// </summary>
        public void DisplayQuestion(IDisplayQuestionArguments arguments)
        {
            if (arguments.Type == QuestionType.TwoFixedButtons)
            {
                arguments.Answer = DisplayMessages.DisplayQuestion(arguments.Question);
                arguments.AnswerWasEntered = true;
                return;
            }

            DisplayMessages.YesNoCancel answer = DisplayMessages.DisplayQuestion(arguments.Question, arguments.TextForYesButton, arguments.TextForNoButton, arguments.TextForCancelButton);
            arguments.AnswerWasEntered = answer != DisplayMessages.YesNoCancel.Cancel;
            arguments.Answer = answer == DisplayMessages.YesNoCancel.Yes;
        }

        public void ChangeModalFormVisibility(bool formShouldBeVisible)
        {
            foreach (Form form in Application.OpenForms.OfType<frmProgressMessage>().ToList())
            {
                form.Visible = formShouldBeVisible;
            }
        }

        public void DisplayMessage(IDisplayMessageArguments arguments)
        {
            if (arguments.Type == MessageType.OneOptionButton)
            {
                DisplayMessages.DisplayMessageWithOneButton(arguments.MessageBoxCaption, arguments.MessageBoxText, arguments.Icon, arguments.TopMost, arguments.OptionButton1Text);
                arguments.Option1IsChosen = true;
                return;
            }

            arguments.Option1IsChosen = DisplayMessages.DisplayMessageWithTwoButtons(arguments.MessageBoxCaption, arguments.MessageBoxText, arguments.Icon, arguments.TopMost, arguments.OptionButton1Text, arguments.CancelButtonText);
        }
    }
}
