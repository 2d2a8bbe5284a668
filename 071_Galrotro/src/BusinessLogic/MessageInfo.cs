/*
 * Loads a message by its MessageID from the language data of the environment singleton. It exposes
 * the message's caption, text, icon index and show flag, plus a new Answer object for the reply.
 */
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Platform;

namespace Galrotro.BusinessLogic
{
    internal sealed class MessageInfo : IMessageInfo
    {
        #region Interface
        public MessageInfo(MessageID msgId)
        {
            var msg = EnvironmentData.GetInstance().Languages.ReadMessage(msgId);
            Caption = msg.Caption;
            MsgText = msg.Text;
            // The icon value is cast to int so callers get a plain index.
            IconIdx = (int)msg.Icon;
            ShowMsg = msg.Show;
            Answer = new Answer();
        }

        public string Caption { get; private set; }
        public string MsgText { get; set; }
        public int IconIdx { get; private set; }
        public bool ShowMsg { get; private set; }
        public IAnswer Answer { get; private set; }
        #endregion
    }
}
