/*
 * Joins two form-closing handlers into one. The constructor wires the quick-start handler's
 * FormClosing event to the first handler, so whatever closing the quick-start handler raises is
 * processed there. ProcessFormClosing hands the arguments to the quick-start handler first and
 * then raises this board's own FormClosing with the same arguments.
 */
using System;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.AdvancedView
{
    internal sealed class AdvancedWindowClosingHandlerBoard : IFormClosingHandler
    {
        public event Action<FormClosingEventArgs> FormClosing;

        private readonly IFormClosingHandler advancedWindowClosingHandler;

        private readonly IFormClosingHandler quickStartAdvancedWindowClosingHandler;

        public AdvancedWindowClosingHandlerBoard(IFormClosingHandler advancedWindowClosingHandler, IFormClosingHandler quickStartAdvancedWindowClosingHandler)
        {
            this.advancedWindowClosingHandler = advancedWindowClosingHandler;
            this.quickStartAdvancedWindowClosingHandler = quickStartAdvancedWindowClosingHandler;
            // Subscribed once, for the board's lifetime; nothing here unsubscribes it.
            this.quickStartAdvancedWindowClosingHandler.FormClosing += this.advancedWindowClosingHandler.ProcessFormClosing;
        }

        public void ProcessFormClosing(FormClosingEventArgs e)
        {
            quickStartAdvancedWindowClosingHandler.ProcessFormClosing(e);
            OnFormClosing(e);
        }

        void OnFormClosing(FormClosingEventArgs e)
        {
            // Copying the delegate to a local keeps it from turning null between the check and the
            // call if a subscriber detaches in between.
            var closing = FormClosing;
            if (closing != null) closing(e);
        }
    }
}
