using System;
using Galrotro.Platform;

namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// Handlers receive the processed object through the event argument.
  /// </summary>
  public interface IMessagingProcessor
  {
    event EventHandler<GenericEventArgs<IMessagingObject>> MessagingObjectProcessed;
    /// <remarks>
    /// MessagingObject is immutable so if it needs to be changed
    /// a new IMessagingObject must be created and raised through 
    /// MessagingObjectProcessed instead.
    /// </remarks>
    void ProcessMessagingObject(IMessagingObject messagingObject);
  }
}
