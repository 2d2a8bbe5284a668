/// <summary>
/// Defines MessageDistributor class.
/// </summary>

using System;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Class for distributing messages by 'distributor'.
    /// </summary>
    /// 
    internal sealed class MessageDistributor : IMessageDistributor
    {
        /// <summary>
        /// Occurs when exception has to be displayed on UI.
        /// </summary>
        /// 
        public event Action<Exception> ReportError;

        /// <summary>
        /// Occurs when message has to be displayed on UI.
        /// </summary>
        /// 
        public event Action<IMessageInfo> ReportErrorMessage;

        /// <summary>
        /// Occurs when information message has to be displayed on UI.
        /// </summary>
        /// 
        public event Action<string> InformationMessage;

        /// <summary>
        /// Occurs when warning message has to be displayed on UI.
        /// </summary>
        /// 
        public event Action<string> WarningMessage;

        /// <summary>
        /// Occurs when question has to be displayed on UI.
        /// </summary>
        /// 
        public event Action<IQuestion> AskQuestion;

        /// <summary>
        /// Occurs when message has to be displayed on UI.
        /// </summary>
        /// 
        public event Action<IMessageInfo> DisplayMessage;

        /// <summary>
        /// Occurs when message has to be displayed on UI.
        /// </summary>
        /// 
        public event Action<IMessageInfo> AskUser;

        /// <summary>
        /// Occurs when FileExist message has to be displayed on UI.
        /// </summary>
        /// 
        public event Action<IFileExistTask> AskFileExist;

        /// <summary>
        /// Shows notification to the user.
        /// Invokes ReportError event in which UI subscribes to show notification in an appropriate manner.
        /// </summary>
        /// <param name="exception">error message</param>
        /// 
        public void DistributeError(Exception exception)
        {
            InvokeReportError(exception);
        }

        /// <summary>
        /// Shows notification to the user.
        /// Invokes InformationMessage event in which UI subscribes to show notification in an appropriate manner.
        /// </summary>
        /// <param name="message">Information message</param>
        /// 
        public void DistributeInformationMessage(string message)
        {
            InvokeInformationMessage(message);
        }

        /// <summary>
        /// Shows notification to the user.
        /// Invokes WarningMessage event in which UI subscribes to show notification in an appropriate manner.
        /// </summary>
        /// <param name="message">Warning message</param>
        /// 
        public void DistributeWarningMessage(string message)
        {
            InvokeWarningMessage(message);
        }

        /// <summary>
        /// Creates object of Question class.
        /// </summary>
        /// <param name="question">Question text.</param>
        /// <returns>object of question class.</returns>
        /// 
        public IQuestion CreateQuestion(string question)
        {
            return new Question(question);
        }

        /// <summary>
        /// Shows notification to the user.
        /// Invokes AskQuestion event in which UI subscribes to show notification in an appropriate manner.
        /// </summary>
        /// <param name="question">IQuestion object.</param>
        /// 
        public void DistributeQuestion(IQuestion question)
        {
            InvokeAskQuestion(question);
        }

        /// <summary>
        /// Creates object of MessageInfo class.
        /// </summary>
        /// <param name="messageId">MessageId.</param>
        /// <returns>Object of MessageInfo class.</returns>
        /// 
        internal IMessageInfo CreateMesssage(MessageID messageId)
        {
            return new MessageInfo(messageId);
        }

        /// <summary>
        /// Shows notification to the user.
        /// Invokes DisplayMessage event in which UI subscribes to show notification in an appropriate manner.
        /// </summary>
        /// <param name="messageId">MessageId.</param>
        /// 
        public void DistributeDisplayMessage(MessageID messageId)
        {
            // The message is built from its id here, so callers pass only the id and never a
            // ready-made IMessageInfo.
            IMessageInfo msgToShow = CreateMesssage(messageId);
            InvokeDisplayMessage(msgToShow);
        }

        /// <summary>
        /// Shows error notification to the user.
        /// Invokes ReportErrorMessage event in which UI subscribes to show notification in an appropriate manner.
        /// </summary>
        /// <param name="messageId">MessageId.</param>
        /// <param name="insert">string to insert.</param>
        /// 
        public void DistributeReportError(MessageID messageId, string insert)
        {
            // The message text is used as a composite format string with insert as argument 0. For
            // example, "File {0} not found" with insert "a.txt" gives "File a.txt not found". A
            // text with a placeholder index above 0, or with unbalanced braces, makes
            // string.Format throw FormatException.
            IMessageInfo msgToShow = CreateMesssage(messageId);
            string sMsg = msgToShow.MsgText;
            msgToShow.MsgText = string.Format(sMsg, insert);
            // This is the IMessageInfo overload, so it raises ReportErrorMessage and not
            // ReportError.
            InvokeReportError(msgToShow);
        }

        /// <summary>
        /// Shows question notification to the user.
        /// Invokes AskUser event in which UI subscribes to show notification in an appropriate manner.
        /// MessageInstruction MessageResult properties will get set depending on the response.
        /// </summary>
        /// <param name="messageId">MessageId. Cannot be null or empty.</param>
        /// 
        public bool DistributeAskUser(MessageID messageId)
        {
            // The answer is read right after the event returns. So the UI handler must fill
            // msgToShow.Answer synchronously, not from a later callback.
            IMessageInfo msgToShow = CreateMesssage(messageId);
            InvokeAskUser(msgToShow);
            // With no AskUser subscriber, Answer is left as MessageInfo set it when it was
            // created. If that is null, reading Result throws NullReferenceException.
            return msgToShow.Answer.Result;
        }

        public IFileExistTask CreateFileExistTask(string filePath)
        {
            return new FileExistTask(filePath);
        }

        /// <summary>
        /// Delivery is synchronous. Any choice the handler stores on the task can be read as soon
        /// as this call returns.
        /// </summary>
        public void DistributeFileExistQuestion(IFileExistTask fileExistTask)
        {
            InvokeAskFileExist(fileExistTask);
        }

        /// <summary>
        /// Each Invoke method copies the delegate to a local first. A handler removed on another
        /// thread between the null check and the call then cannot cause a NullReferenceException.
        /// With no subscribers the call does nothing.
        /// </summary>
        private void InvokeReportError(Exception exception)
        {
            Action<Exception> evTemp = ReportError;
            if(evTemp != null)
            {
                evTemp(exception);
            }
        }
    
        private void InvokeReportError(IMessageInfo messageToShow)
        {
            Action<IMessageInfo> evTemp = ReportErrorMessage;
            if(evTemp != null)
            {
                evTemp(messageToShow);
            }
        }

        private void InvokeInformationMessage(string message)
        {
            Action<string> evTemp = InformationMessage;
            if(evTemp != null)
            {
                evTemp(message);
            }
        }

        private void InvokeWarningMessage(string message)
        {
            Action<string> evTemp = WarningMessage;
            if(evTemp != null)
            {
                evTemp(message);
            }
        }

        private void InvokeAskQuestion(IQuestion question)
        {
            Action<IQuestion> evTemp = AskQuestion;
            if(evTemp != null)
            {
                evTemp(question);
            }
        }

        private void InvokeDisplayMessage(IMessageInfo msgToShow)
        {
            Action<IMessageInfo> evTemp = DisplayMessage;
            if(evTemp != null)
            {
                evTemp(msgToShow);
            }
        }

        private void InvokeAskUser(IMessageInfo msgToShow)
        {
            Action<IMessageInfo> evTemp = AskUser;
            if(evTemp != null)
            {
                evTemp(msgToShow);
            }
        }

        private void InvokeAskFileExist(IFileExistTask fileExistTask)
        {
            Action<IFileExistTask> evTemp = AskFileExist;
            if(evTemp != null)
            {
                evTemp(fileExistTask);
            }
        }
    }
}
