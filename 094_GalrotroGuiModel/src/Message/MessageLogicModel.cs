/*
 * Shows localized messages, yes/no questions and error messages read by message ID from the
 * language environment, and also shows errors reported by the core's message distributor. Each
 * public method reads the message first and returns early when its Show flag is off. The dialog
 * itself is built in one of three GuiThread helpers and handed to ICommonDialogsModel. Display
 * calls are queued with Post and do not wait, AskUser uses Send so it can return the answer, and
 * exceptions in either stage are logged rather than thrown. The distributor handlers attached in
 * the constructor call the helpers directly, without the synchronization model.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Model.Shared;
using Galrotro.LogEngine;

namespace Galrotro.Gui.Model.Message
{
    sealed internal class MessageLogicModel : IMessageLogicModel
    {
        /// <summary>
        /// GUI logger, used for every caught exception and for a verbose trace of each error
        /// message shown.
        /// </summary>
        private readonly Logger logger;
        private readonly ICommonDialogsModel commonDialogs;
        private readonly ISynchronizationLogicModel synchronization;
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        /// <summary>
        /// Returns before the dialog appears, so a failure inside the posted callback can only be
        /// logged, not reported to the caller.
        /// </summary>
        public void DisplayMessage(MessageID messageId)
        {
            try
            {
                IQualaliaMessage message = coreGuiSeparation.EnvironmentLanguagesReadMessage(messageId);
                if (!message.Show)
                {
                    return;
                }
                SendOrPostCallback messageCallback = param =>
                {
                    try
                    {
                        DisplayMessageInGuiThread(message.Caption, message.Text, message.Icon);
                    }
                    catch (Exception ex)
                    {
                        logger.Log(TraceLevel.Error, ex);
                    }
                };

                //Availability of GUI is not tested here, 
                //so we have to put the call into a synchronization context (= BeginInvoke)
                synchronization.Post(messageCallback);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Returns true only when the message is shown and the user picks the first option (Yes). A
        /// disabled message, a failure while reading it, or an exception in the dialog all give
        /// false.
        /// </summary>
        public bool AskUser(MessageID messageId)
        {
            try
            {
                IQualaliaMessage message = coreGuiSeparation.EnvironmentLanguagesReadMessage(messageId);
                if (!message.Show)
                {
                    //if the message shouldn´t be shown, say "No"
                    return false;
                }
                // Captured by the callback and read after Send returns; if the callback throws, it
                // stays false.
                bool result = false;

                SendOrPostCallback messageCallback = param =>
                {
                    try
                    {
                        result = AskUserInGuiThread(message.Caption, message.Text, message.Icon);
                    }
                    catch (Exception ex)
                    {
                        logger.Log(TraceLevel.Error, ex);
                    }
                };

                //A user-answer is necessary, therefore we use the synchronous variant and wait 
                //until the query is resolved...
                synchronization.Send(messageCallback);
                return result;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
                return false;
            }
        }

        /// <summary>
        /// The error text is built before posting, so a failure while reading or formatting is
        /// logged here and no dialog is queued.
        /// </summary>
        public void DisplayErrorMessage(MessageID messageId, string insertion)
        {
            try
            {
                IQualaliaMessage message = coreGuiSeparation.EnvironmentLanguagesReadMessage(messageId);
                if (!message.Show)
                {
                    return;
                }
                //Proccess a possible insertion
                string messageText = string.Format(message.Text, insertion);

                //Define callback, in which the message is displayed
                SendOrPostCallback messageCallback = param =>
                {
                    try
                    {
                        DisplayErrorMessageInGuiThread(messageText);
                    }
                    catch (Exception ex)
                    {
                        logger.Log(TraceLevel.Error, ex);
                    }
                };

                //Availability of GUI is not tested here, 
                //so we have to put the call into a synchronization context (= BeginInvoke)
                synchronization.Post(messageCallback);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Handler for the distributor's ReportError event; it shows the exception on whatever
        /// thread raised the event.
        /// </summary>
        private void OnReportError(Exception exception)
        {
            commonDialogs.DisplayException(exception);
        }

        /// <summary>
        /// Follows the same steps as DisplayErrorMessage, but with no try/catch and no Post. The
        /// dialog is shown on the raising thread, and any exception from reading, formatting or
        /// showing goes back to the code that raised the event.
        /// </summary>
        private void OnReportErrorMessage(MessageID messageId, string insertion)
        {
            IQualaliaMessage message = coreGuiSeparation.EnvironmentLanguagesReadMessage(messageId);
            if (!message.Show)
            {
                return;
            }
            //Proccess a possible insertion
            string messageText = string.Format(message.Text, insertion);
            DisplayErrorMessageInGuiThread(messageText);
        }

        /// <summary>
        /// Shows a single OK button; an empty or missing caption is replaced by the application
        /// display name.
        /// </summary>
        private void DisplayMessageInGuiThread(string caption, string msgText, MessageBoxIcon icon)
        {
            //Set Default values
            if (String.IsNullOrEmpty(caption))
            {
                caption = coreGuiSeparation.OpcoProfileDisplayApplicationName;
            }

            var messageArguments = new DisplayMessageArguments(Galrotro.Gui.Interfaces.Common.MessageType.OneOptionButton);
            messageArguments.MessageBoxCaption = caption;
            messageArguments.MessageBoxText = msgText;
            messageArguments.Icon = icon;
            messageArguments.TopMost = false;
            messageArguments.OptionButton1Text = Resources.Strings.ButtonOK;
            commonDialogs.DisplayMessage(messageArguments);
        }

        /// <summary>
        /// Shows Yes as the first option and No as the cancel button; the answer is read from
        /// Option1IsChosen once DisplayMessage returns.
        /// </summary>
        private bool AskUserInGuiThread(string caption, string msgText, MessageBoxIcon icon)
        {
            //Set Default values
            if (String.IsNullOrEmpty(caption))
            {
                caption = coreGuiSeparation.OpcoProfileDisplayApplicationName;
            }

            var messageArguments = new DisplayMessageArguments(Galrotro.Gui.Interfaces.Common.MessageType.OneOptionButtonAndCancelButton);
            messageArguments.MessageBoxCaption = caption;
            messageArguments.MessageBoxText = msgText;
            messageArguments.Icon = icon;
            messageArguments.TopMost = false;
            messageArguments.OptionButton1Text = Resources.Strings.ButtonYes;
            messageArguments.CancelButtonText = Resources.Strings.ButtonNo;
            commonDialogs.DisplayMessage(messageArguments);
            return messageArguments.Option1IsChosen;
        }

        /// <summary>
        /// Error dialogs always use the application name as caption and the Hand icon, whatever
        /// caption or icon the message defines.
        /// </summary>
        private void DisplayErrorMessageInGuiThread(string message)
        {
            logger.Log(TraceLevel.Verbose, "ReportError: {0}", message);

            var messageArguments = new DisplayMessageArguments(Galrotro.Gui.Interfaces.Common.MessageType.OneOptionButton);
            messageArguments.MessageBoxCaption = coreGuiSeparation.OpcoProfileDisplayApplicationName;
            messageArguments.MessageBoxText = message;
            messageArguments.Icon = MessageBoxIcon.Hand;
            messageArguments.TopMost = false;
            messageArguments.OptionButton1Text = Resources.Strings.ButtonOK;
            commonDialogs.DisplayMessage(messageArguments);
        }

        /// <summary>
        /// The GUI separation object is resolved before the distributor events are attached,
        /// because the ReportErrorMessage handler reads messages through it.
        /// </summary>
        internal MessageLogicModel(ICommonDialogsModel commonDialogs, ISynchronizationLogicModel synchronization, ICoreInstanceProvider coreInstanceProvider)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GUI);
            this.commonDialogs = commonDialogs;
            this.synchronization = synchronization;

            coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            IMessageDistributor messageDistributor = coreInstanceProvider.GetInstanceOf<IMessageDistributor>();
            messageDistributor.ReportError += OnReportError;
            messageDistributor.ReportErrorMessage += OnReportErrorMessage;
        }
    }
}
