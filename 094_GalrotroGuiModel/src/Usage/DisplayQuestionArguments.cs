/*
 * Question arguments for a dialog whose type is always two fixed buttons, and only the question
 * text is supplied. AnswerWasEntered and Answer have public setters, so the reply can be stored
 * back in this object.
 */
namespace Galrotro.Gui.Model.Usage
{
    using Galrotro.Gui.Interfaces.Common;

    internal class DisplayQuestionArguments : IDisplayQuestionArguments
    {
        public QuestionType Type
        {
            get { return QuestionType.TwoFixedButtons; }
        }

        public string Question { get; private set; }

        public string TextForYesButton { get; private set; }
        
        public string TextForNoButton { get; private set; }

        public string TextForCancelButton { get; private set; }
        
        public bool AnswerWasEntered { get; set; }

        public bool Answer { get; set; }

        internal DisplayQuestionArguments(string question)
        {
            this.Question = question;
        }
    }
}
