/*
 * A main form that can pass window messages to registered handlers, one handler per message
 * number, before the default processing. A handler sees messages only while the view is marked
 * active and the form is enabled or shows its icon. A message the handler reports as handled skips
 * the base WndProc.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using System.Windows.Forms;
using Microsoft.Win32;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
    public abstract class MainFormBase : PrimaryFormBase, IHelpContextProvider
    {
        private IDictionary <int, IMessageHandler> messageHandler;
        
        public bool IsActiveView
        {
            get; set;
        }

		public L0StartupWindowType ViewType
		{
            get; protected set;
		}

        protected override void WndProc(ref Message m)
        {
            // A form that is both disabled and shows no icon drops every message, including the
            // default processing.
            if (!Enabled && !ShowIcon)
           {
                return;
            }

            IMessageHandler handler;
            // RegisterMessageHandler must have run before IsActiveView becomes true, since the
            // dictionary is only built there.
            if (IsActiveView && messageHandler.TryGetValue(m.Msg, out handler))
            {
                bool handled = handler.Handle(ref m);
                if (handled)
                {
                    return;
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Each call replaces any earlier registrations. Two handlers with the same HandledMessage
        /// make Dictionary.Add throw.
        /// </summary>
        protected void RegisterMessageHandler (IEnumerable <IMessageHandler> messageHandlers)
        {
            messageHandler = new Dictionary <int, IMessageHandler>(7);
            foreach (IMessageHandler handler in messageHandlers)
            {
                messageHandler.Add(handler.HandledMessage, handler);
            }
        }

        public void ShowInSystrayOnly()
        {
            Visible = false;
            Hide();
        }
    }
}
