/*
 * Carries a question and its button captions to the code that shows it; the texts are fixed at
 * construction, while AnswerWasEntered and Answer stay publicly writable so the answer can be
 * filled in.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Device
{
	internal class DisplayQuestionArguments : IDisplayQuestionArguments
	{
		public QuestionType Type
		{
			// This is the same for every instance, even when a cancel caption is given.
			get { return QuestionType.TwoFixedButtons; }
		}

		public string Question { get; private set; }

		public string TextForYesButton { get; private set; }

		public string TextForNoButton { get; private set; }

		public string TextForCancelButton { get; private set; }

		// Input - Output Parameter.
		public bool AnswerWasEntered { get; set; }

		// Input Parameter
		public bool Answer { get; set; }

		internal DisplayQuestionArguments(string question, string textForYesButton, string textForNoButton, string textForCancelButton)
		{
			Question = question;
			TextForYesButton = textForYesButton;
			TextForNoButton = textForNoButton;
			TextForCancelButton = textForCancelButton;
		}
	}
}
