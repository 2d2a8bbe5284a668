/*
 * Shows messages by identifier, asks the user a yes-or-no question, or shows an error with
 * inserted text.
 */
using Galrotro.Base.Contracts;
using Galrotro.Data;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IMessageLogicModel
  {
    void DisplayMessage(MessageID messageId);
    bool AskUser(MessageID messageId);
    void DisplayErrorMessage(MessageID messageId, string insertion);
  }
}
