/*
 * Exposes the messaging object, a change event and a check per message panel location.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IMessagingModel
  {
    event Action MessagingChanged;
    IMessagingObject MessagingObject { get; }
    bool IsMessagingEnabledFor(L0MessagePanelLocation messagePanelLocationTarget);
  }
}
