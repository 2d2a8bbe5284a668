using System.Windows.Forms;
using Galrotro.Gui.Interfaces.View;

namespace QUALALIA.ApplicationHost.Impl.MessageLoop
{
    /// <summary>
    /// Base class for specialized message handlers.
    /// </summary>
    internal abstract class MessageHandler : IMessageHandler
    {
        /// <summary>
        /// Returns true to keep the target window from processing m.
        /// </summary>
        public abstract bool Handle(ref Message m);

        /// <summary>
        /// Message number this handler is registered for. Derived constructors set it.
        /// </summary>
        public int HandledMessage { get; protected set; }
    }
}
