using System;

namespace Galrotro.Contracts.Model
{
  public interface IMessagingObject
  {
    /// <summary>
    /// This is used only for messages which are sent to MISALIA.
    /// Currently, this is used for single line message.
    /// Intentionally, the official name is not used to minimize
    /// the impact to settings and others.
    /// 
    /// For generic usage, this IMessagingObject should rename Content ->  MessageText and Uri -> MessageUrl,
    /// though it would require intended breaking of settings and additional migration code with a bit clutted API.
    /// 
    /// </summary>
    string Content { get; set; }
    
    /// <summary>
    /// Indicates whether the content is URI or plain text. 
    /// Currently, this is used only for task activity message.
    /// </summary>
    bool IsUri { get; }

    /// <summary>
    /// Shows if there is a content to process
    /// </summary>
    bool HasContent { get; }

    /// <summary>
    /// This is used only for messages which are sent to MISALIA.
    /// Currently, this is used for single line message link.
    /// </summary>
    string Uri { get; set; }
  }
}
