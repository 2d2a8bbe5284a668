/*
 * Question request with custom Yes, No and Cancel texts. Its two settable flags return whether an
 * answer was given and what that answer was.
 */
namespace Galrotro.Gui.Interfaces.Common
{
    public interface IDisplayQuestionArguments
    {
        QuestionType Type { get; }
        string Question { get; }
        string TextForYesButton { get; }
        string TextForNoButton { get; }
        string TextForCancelButton { get; }

        bool AnswerWasEntered { get; set; }
        bool Answer { get; set; }
    }
}
