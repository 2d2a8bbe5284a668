/*
 * Shows help pages, exceptions, questions and messages. Questions and messages arrive as argument
 * objects, while help calls take an owner Control, a URL and a parameter.
 */
using System;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
    /// <summary>
    /// Manages dialogs for user interaction.
    /// </summary>
    public interface ICommonDialogsView
    {
        /// <summary>
        /// Has the same signature as DisplayHelp, so calling one in place of the other still
        /// compiles.
        /// </summary>
        void DisplayOwnNumberHelp(Control owner, string url, string parameter);

        void DisplayHelp(Control owner, string url, string parameter);

        void DisplayException(Exception ex);

        void DisplayQuestion(IDisplayQuestionArguments arguments);

        void ChangeModalFormVisibility(bool formShouldBeVisible);

        void DisplayMessage(IDisplayMessageArguments arguments);
    }
}
