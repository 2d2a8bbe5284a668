/*
 * Handles one window message, whose number is read from QualaliaStatus's SystemMessage. When that
 * message arrives and a switching presenter has been assigned, it reopens the current view and
 * reports the message as handled. It returns false for any other message or when no presenter is
 * set.
 */
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Platform;

namespace Galrotro.View.AdvancedView
{
    public class MisaliaStatusMessageHandler : IMessageHandler
    {
        public ISwitchingPresenter SwitchingPresenter { get; set; }
        
        #region IMessageHandler Members

        public int HandledMessage
        {
            get
            {
                return QualaliaStatus.GetQualaliaStatus().SystemMessage;
            }
        }

        public bool Handle(ref Message m)
        {
            if (m.Msg == QualaliaStatus.GetQualaliaStatus().SystemMessage && SwitchingPresenter != null)
            {
                SwitchingPresenter.Open();
                return true;
            }

            return false;
        }

        #endregion
    }
}
