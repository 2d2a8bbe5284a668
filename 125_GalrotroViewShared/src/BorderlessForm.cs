using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Platform;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// Base of the borderless startup windows (the standard window): which startup window it is,
    /// whether it is the one shown, the window messages it answers while active, and the request
    /// to switch to another startup window.
    /// </summary>
    public abstract class BorderlessForm : ViewFormBase
    {
        private IDictionary<int, IMessageHandler> messageHandlers = new Dictionary<int, IMessageHandler>();

        /// <summary>
        /// Asks to switch to the startup window the arguments name.
        /// </summary>
        public event Action<L0StartupWindowType> Switch;

        public L0StartupWindowType ViewType { get; protected set; }

        /// <summary>
        /// Whether this is the startup window the user currently has; only the active one handles
        /// the registered window messages.
        /// </summary>
        public bool IsActiveView { get; set; }

        /// <summary>
        /// The application's status (start mode, instance mutex) as the window knows it.
        /// </summary>
        public QualaliaStatus MisaliaStatus { get; set; }

        /// <summary>
        /// The form that stands for the application (owner of its dialogs) while this window is shown.
        /// </summary>
        public Form MainForm
        {
            get { return this; }
        }

        /// <summary>
        /// Leaves the application in the notification area only: the window is hidden.
        /// </summary>
        public void ShowInSystrayOnly()
        {
            Visible = false;
            Hide();
        }

        /// <summary>
        /// Replaces any earlier registration; two handlers for the same message throw.
        /// </summary>
        protected void RegisterMessageHandler(IEnumerable<IMessageHandler> handlers)
        {
            messageHandlers = new Dictionary<int, IMessageHandler>();
            foreach (IMessageHandler handler in handlers)
            {
                messageHandlers.Add(handler.HandledMessage, handler);
            }
        }

        protected virtual void SwitchView(object sender, GenericEventArgs<L0StartupWindowType> e)
        {
            var handler = Switch;
            if (handler != null)
            {
                handler(e.Value);
            }
        }

        protected override void WndProc(ref Message m)
        {
            IMessageHandler handler;
            if (IsActiveView && messageHandlers.TryGetValue(m.Msg, out handler) && handler.Handle(ref m))
            {
                return;
            }
            base.WndProc(ref m);
        }
    }
}
