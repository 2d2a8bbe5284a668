/*
 * Carries a question to a three-button question dialog and brings back the answer. Only the
 * question is set here, and Answer stays false unless the dialog sets it, which callers treat as
 * no.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.PinPuk
{
    internal class DisplayQuestionArguments : IDisplayQuestionArguments
    {
        public QuestionType Type { get { return QuestionType.ThreeVariableButtons; } }
        public string Question { get; private set; }
        public string TextForYesButton { get; private set; }
        public string TextForNoButton { get; private set; }
        public string TextForCancelButton { get; private set; }
        public bool AnswerWasEntered { get; set; }
        public bool Answer { get; set; }

        internal DisplayQuestionArguments(string question)
        {
            Question = question;
        }
    }
}
