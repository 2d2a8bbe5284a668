/*
 * Gives the current messaging object and whether messaging is enabled for a given panel location.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Model
{
  public interface IMessagingModel
  {
    event MisaliaAction MessagingChanged;
    IMessagingObject MessagingObject { get; }
    bool IsMessagingEnabledFor(L0MessagePanelLocation messagePanelLocationTarget);
  }
}
