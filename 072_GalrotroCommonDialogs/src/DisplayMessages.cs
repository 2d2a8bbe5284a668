/*
 * Shows WinForms message boxes and dialogs for the application. It reads localized message records
 * by MessageID, builds MessageBoxEx boxes with a shared font and default caption, and shows them
 * owned by MainHandle. Button captions and the "don't show again" text come from SetCallerData,
 * which has to run before any box is built. Each button carries a string value, and Show returns
 * the value of the chosen button, which each method compares with the values it assigned.
 * ReportError maps exception types to message records and fills in their placeholders; the help
 * methods fall back to a culture-specific troubleshooting page, and SaveFile and ReadFile wrap the
 * common file dialogs.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Runtime.Remoting;
using System.Windows.Forms;
using Galrotro.Common;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Resources;

namespace Galrotro.CommonDialogs
{
    public static class DisplayMessages
    {
        #region Fileds

        /// <summary>
        /// GUI is an alias of QUALALIA, so the two names have the same value and compare equal.
        /// </summary>
        public enum Caller { QUALALIA, SMS, /* Names the core/GUI use */ GUI = QUALALIA };

        public enum YesNoCancel { Yes, No, Cancel };

        /// <summary>
        /// Only SetCallerData changes this; it is read back through CallerType.
        /// </summary>
        private static Caller callerType = Caller.QUALALIA;   // Chamado do SMS ou QUALALIA

        /// <summary>
        /// This is the caption for every box that has no caption of its own. It is read from the
        /// profile settings at type initialization and replaced by SetCallerData.
        /// </summary>
        private static string title = OpcoSettings.Profile.DisplayNames.ApplicationName;
        /// <summary>
        /// The font is chosen once at type initialization: 10.5 pt when the language settings ask
        /// for a larger font, otherwise 8.25 pt. Because the field is static readonly, a later
        /// change to that setting has no effect.
        /// </summary>
        private static readonly Font standardFont = EnvironmentData.GetInstance().Languages.UseLargerFont ? new Font("Tahoma", 10.5f) : new Font("Tahoma", 8.25f);

        private static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.DisplayMessages);

        #endregion

        #region Properties

        /// <summary>
        /// Owner window passed to every Show call, except ShowInformationMessageBtnCancel when
        /// useMainHandle is false.
        /// </summary>
        public static System.Windows.Forms.IWin32Window MainHandle { get; set; }

        #endregion

        #region Local Methods

        /// <summary>
        /// Replaces the default caption and the caller, then loads all eleven localized strings
        /// from rm. ResourceManager.GetString returns null for a missing key, so the matching
        /// caption would then be null.
        /// </summary>
        public static void SetCallerData(string title, Caller caller, ResourceManager rm)
        {
            DisplayMessages.title = title;
            callerType = caller;

            ButtonCancel = rm.GetString("ButtonCancel");
            ButtonClose = rm.GetString("ButtonClose");
            ButtonDelete = rm.GetString("ButtonDelete");
            ButtonHelp = rm.GetString("ButtonHelp");
            ButtonIgnore = rm.GetString("ButtonIgnore");
            ButtonNo = rm.GetString("ButtonNo");
            ButtonOK = rm.GetString("ButtonOK");
            ButtonReply = rm.GetString("ButtonReply");
            ButtonRetry = rm.GetString("ButtonRetry");
            ButtonYes = rm.GetString("ButtonYes");
            StringDontShowMe = rm.GetString("StringDontShowMe");
        }

        internal static Caller CallerType
        {
            get { return callerType; }
        }

        /// <summary>
        /// These captions have private setters and are assigned only in SetCallerData, so they stay
        /// null until that method has run.
        /// </summary>
        internal static string ButtonCancel { get; private set; }
        internal static string ButtonClose { get; private set; }
        internal static string ButtonDelete { get; private set; }
        private static string ButtonHelp { get; set; }
        internal static string ButtonIgnore { get; private set; }
        internal static string ButtonNo { get; private set; }
        internal static string ButtonOK { get; private set; }
        internal static string ButtonReply { get; private set; }
        internal static string ButtonRetry { get; private set; }
        internal static string ButtonYes { get; private set; }
        private static string StringDontShowMe { get; set; }

        /// <summary>
        /// Builds a box with a single button whose value is "CORRECT". The string returned by Show
        /// is ignored, so the method returns however the box was closed.
        /// </summary>
        internal static void DisplayMessageWithOneButton(string messageBoxCaption, string messageBoxText, MessageBoxIcon icon, bool topMost, string optionButtonText)
        {
            MessageBoxEx messageBoxEx = MessageBoxExManager.CreateMessageBox(null, messageBoxCaption, messageBoxText, standardFont, icon, topMost);

            var okButton = new MessageBoxExButton(optionButtonText, false, "CORRECT");
            messageBoxEx.AddButton(okButton);

            messageBoxEx.Show(MainHandle);
        }

        /// <summary>
        /// Returns true only when the first button was chosen. Its value "CORRECT" is compared
        /// after upper-casing, so any other outcome gives false, including the second button with
        /// value "WRONG".
        /// </summary>
        internal static bool DisplayMessageWithTwoButtons(string messageBoxCaption, string messageBoxText, MessageBoxIcon icon, bool topMost, string optionButtonText, string cancelButtonText)
        {
            MessageBoxEx messageBoxEx = MessageBoxExManager.CreateMessageBox(null, messageBoxCaption, messageBoxText, standardFont, icon, topMost);

            var okButton = new MessageBoxExButton(optionButtonText, false, "CORRECT");
            messageBoxEx.AddButton(okButton);

            var cancelButton = new MessageBoxExButton(cancelButtonText, true, "WRONG");
            messageBoxEx.AddButton(cancelButton);

            string result = messageBoxEx.Show(MainHandle).ToUpperInvariant();

            bool retVal = result == "CORRECT" ? true : false;
            return retVal;
        }

        /// <summary>
        /// Looks up the localized record for id and asks a yes/no question using its caption, text
        /// and icon. An empty caption falls back to title.
        /// </summary>
        public static bool AskUser(MessageID id)
        {
            IQualaliaMessage msg = EnvironmentData.GetInstance().Languages.ReadMessage(id);
            return AskUser(msg.Caption, msg.Text, msg.Icon);
        }

        private static bool AskUser(string caption, string msgText, MessageBoxIcon icon)
        {
            if (String.IsNullOrEmpty(caption))
            {
                caption = title;
            }
            return AskUser(msgText, icon, caption);
        }

        public static bool DisplayQuestion(string message)
        {
            return AskUser(message, MessageBoxIcon.Question, title);
        }

        /// <summary>
        /// Uses two custom button texts with the default title; true means button1 was chosen.
        /// </summary>
        public static bool DisplayQuestion(string message, string button1, string button2)
        {
            return DisplayMessageWithTwoButtons(title, message, MessageBoxIcon.Question, false, button1, button2);
        }

        /// <summary>
        /// Asks a three-way question. The first two buttons carry the values "YES" and "NO", and an
        /// empty button3 gets the localized Cancel caption. Any other result, including closing the
        /// box, maps to Cancel.
        /// </summary>
        public static YesNoCancel DisplayQuestion(string message, string button1, string button2, string button3)
        {
            MessageBoxEx messageBoxEx = MessageBoxExManager.CreateMessageBox(null, title, message, standardFont, MessageBoxIcon.Question, false);

            var button1Name = new MessageBoxExButton(button1, false, "YES");
            messageBoxEx.AddButton(button1Name);

            var button2Name = new MessageBoxExButton(button2, false, "NO");
            messageBoxEx.AddButton(button2Name);

            if(string.IsNullOrEmpty(button3))
            {
                button3 = ButtonCancel;
            }

            var button3Name = new MessageBoxExButton(button3, true, "CANCEL");
            messageBoxEx.AddButton(button3Name);

            var result = messageBoxEx.Show(MainHandle).ToUpperInvariant();

            switch(result)
            {
                case "YES":
                    return YesNoCancel.Yes;
                case "NO":
                    return YesNoCancel.No;
                default:
                    return YesNoCancel.Cancel;
            }
        }

        /// <summary>
        /// This overload takes its parameters in a different order from the other private AskUser:
        /// the message first, the caption last. The buttons use the localized Yes and No captions,
        /// so true means Yes.
        /// </summary>
        private static bool AskUser(string msg, MessageBoxIcon icon, string title)
        {
            return DisplayMessageWithTwoButtons(title, msg, icon, false, ButtonYes, ButtonNo);
        }

        public static void DisplayInformationMessage(string message)
        {
            DisplayInformationMessage(message, title); 
        }

        public static void DisplayInformationMessage(string message, string title)
        {
            DisplayMessageWithOneButton(title, message, MessageBoxIcon.Information, false, ButtonOK);
        }

        /// <summary>
        /// Shows the localized record for id with a single OK button. An empty caption in the
        /// record falls back to title.
        /// </summary>
        public static void DisplayMessage(MessageID id)
        {
            IQualaliaMessage msg = EnvironmentData.GetInstance().Languages.ReadMessage(id);
            DisplayMessage(msg.Caption, msg.Text, msg.Icon);
        }

        private static void DisplayMessage(string caption, string msgText, MessageBoxIcon icon)
        {
            if (String.IsNullOrEmpty(caption))
            {
                caption = title;
            }
            DisplayMessageWithOneButton(caption, msgText, icon, false, ButtonOK);
        }

        /// <summary>
        /// Logs at Verbose level before showing the box; topMost defaults to false.
        /// </summary>
        public static void DisplayErrorMessage(string message, bool topMost = false)
        {
            logger.Log(TraceLevel.Verbose, "ReportError: {0}", message);
            OkMessage(message, MessageBoxIcon.Error, title, topMost);
        }

        /// <summary>
        /// Warnings always open top-most, while errors default to not top-most.
        /// </summary>
        public static void DisplayWarningMessage(string message)
        {
            OkMessage(message, MessageBoxIcon.Warning, title, true);
        }

        public static bool DisplayWarningMessage(string caption, string message, string subMessage, string button1Text, string button2Text)
        {
            // Puts a blank line between message and subMessage; for example "Delete?" and "Cannot
            // be undone." appear as two paragraphs.
            var testMessage = message + Environment.NewLine + Environment.NewLine + subMessage;

            MessageBoxEx messageBoxEx = MessageBoxExManager.CreateMessageBox(
                null,
                caption,
                testMessage,
                standardFont,
                MessageBoxIcon.Warning,
                false);

            // Each button's value is its own text, so the result is compared exactly, without
            // upper-casing. If both texts are equal, either choice returns true.
            messageBoxEx.AddButton(new MessageBoxExButton(button1Text,
                                                            true, button1Text));

            messageBoxEx.AddButton(new MessageBoxExButton(button2Text,
                                                            true, button2Text));

            // Queues a Tab keystroke for the active window just before the modal box opens.
            SendKeys.Send("{TAB}");

            string result = messageBoxEx.Show(MainHandle);
            return result == button1Text;
        }

        private static void OkMessage(string message, MessageBoxIcon icon, string title, bool topMost)
        {
            DisplayMessageWithOneButton(title, message, icon, topMost, ButtonOK); 
        }

        public static bool ShowInformationMessageOkBtn(string message, out bool doNotShowMe)
        {
            return ShowInformationMessageOkBtn(message, title, out doNotShowMe);
        }

        /// <summary>
        /// Shows one OK button together with the "don't show again" check box. doNotShowMe holds
        /// the check box state after the box closes, and the result is compared case-sensitively
        /// with "OK".
        /// </summary>
        public static bool ShowInformationMessageOkBtn(string message, string title, out bool doNotShowMe)
        {
            MessageBoxEx messageBoxEx = MessageBoxExManager.CreateMessageBox(
                null,
                title,
                message,
                standardFont,
                MessageBoxIcon.Information,
                false);

            var okButton = new MessageBoxExButton(ButtonOK, false, "OK");
            messageBoxEx.AddButton(okButton);            

            messageBoxEx.AllowSaveResponse = true;
            messageBoxEx.SaveResponseText = StringDontShowMe;

            var result = messageBoxEx.Show(MainHandle);
            doNotShowMe = messageBoxEx.IsChecked;

            return result == "OK";
        }

        /// <summary>
        /// Joins the texts of two records with four line breaks; the caption and icon come from id1
        /// only, with title as the fallback caption. The method returns true only for OK, while
        /// doNotShowMe reflects the check box even after Cancel.
        /// </summary>
        public static bool ShowInformationMessage(MessageID id1, MessageID id2, out bool doNotShowMe)
        {
            var message1 = EnvironmentData.GetInstance().Languages.ReadMessage(id1);
            var message2 = EnvironmentData.GetInstance().Languages.ReadMessage(id2);

            var message = message1.Text + "\n\n\n\n" + message2.Text;

            MessageBoxEx messageBoxEx = MessageBoxExManager.CreateMessageBox(
                null,
                string.IsNullOrEmpty(message1.Caption) ? title : message1.Caption,
                message,
                standardFont,
                message1.Icon,
                false);

            var okButton = new MessageBoxExButton(ButtonOK, false, "OK");
            messageBoxEx.AddButton(okButton);

            var cancelButton = new MessageBoxExButton(ButtonCancel, true, "CANCEL");
            messageBoxEx.AddButton(cancelButton);

            messageBoxEx.AllowSaveResponse = true;
            messageBoxEx.SaveResponseText = StringDontShowMe;

            var result = messageBoxEx.Show(MainHandle).ToUpperInvariant();
            doNotShowMe = messageBoxEx.IsChecked;

            return result == "OK";
        }

        /// <summary>
        /// Passes showDontShow as false, so no check box is offered and the check box result is
        /// discarded.
        /// </summary>
        public static bool ShowInformationMessage(MessageID id1)
        {
            var show = false;
            return ShowInformationMessage(id1, out show, show);
        }

        /// <summary>
        /// Offers the check box and returns its state through doNotShowMe.
        /// </summary>
        public static bool ShowInformationMessage(MessageID id1, out bool doNotShowMe)
        {
            return ShowInformationMessage(id1, out doNotShowMe, true);
        }

        //Actual 
        private static bool ShowInformationMessage(MessageID id1, out bool doNotShowMe, bool showDontShow)
        {
            // Any exception while reading the record or showing the box is logged, doNotShowMe is
            // cleared, and the method returns true, the same result as pressing OK.
            try
            {
                var messageBox = EnvironmentData.GetInstance().Languages.ReadMessage(id1); 
                var text = messageBox.Text;

                MessageBoxEx messageBoxEx = MessageBoxExManager.CreateMessageBox(
                        null,
                        string.IsNullOrEmpty(messageBox.Caption) ? title : messageBox.Caption,
                        text,
                        standardFont,
                        messageBox.Icon,
                        false
                    );

                MessageBoxExButton okButton = new MessageBoxExButton(ButtonOK, false, "OK");
                messageBoxEx.AddButton(okButton);

                MessageBoxExButton cancelButton = new MessageBoxExButton(ButtonCancel, true, "CANCEL");
                messageBoxEx.AddButton(cancelButton);

                // The check box is offered only when showDontShow is true, and its text is set
                // only in that case.
                messageBoxEx.AllowSaveResponse = showDontShow;

                if (showDontShow)
                {
                    messageBoxEx.SaveResponseText = StringDontShowMe;
                }

                var response = messageBoxEx.Show(MainHandle).ToUpperInvariant();
                doNotShowMe = messageBoxEx.IsChecked;

                return response == "OK";                
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception, "ShowInformationMessage:" + id1);
                doNotShowMe = false;
            }
            return true;
        }

        /// <summary>
        /// Shows a record with a single Close button and, by default, the check box, but never
        /// reads the check box state. With useMainHandle false the parameterless Show is used, so
        /// MainHandle is not the owner. Exceptions are logged and not rethrown.
        /// </summary>
        public static void ShowInformationMessageBtnCancel(MessageID id1, bool useMainHandle, bool allowResponse = true)
        {
            try
            {
                var messageBox = EnvironmentData.GetInstance().Languages.ReadMessage(id1);
                var text = messageBox.Text;

                MessageBoxEx messageBoxEx = MessageBoxExManager.CreateMessageBox(
                        null,
                        string.IsNullOrEmpty(messageBox.Caption) ? title : messageBox.Caption,
                        text,
                        standardFont,
                        messageBox.Icon,
                        false
                    );

                var cancelButton = new MessageBoxExButton(ButtonClose, true, "CLOSE");
                messageBoxEx.AddButton(cancelButton);

                messageBoxEx.AllowSaveResponse = allowResponse;
                // This text comes from Strings.StringDontShowMe, not from the caption loaded by
                // SetCallerData.
                messageBoxEx.SaveResponseText = Strings.StringDontShowMe;

                if(useMainHandle)
                {
                    messageBoxEx.Show(MainHandle);
                }
                else
                {
                    messageBoxEx.Show();
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception, "ShowInformationMessage:" + id1);
            }
        }

        /// <summary>
        /// Logs the request with the calling method, then opens the file only if url is non-empty
        /// and exists on disk. Otherwise it opens the troubleshooting topic of the inbuilt help
        /// file.
        /// </summary>
        public static void ShowHelp(Control parent, string url, HelpNavigator command, object parameter)
        {
            logger.Log(TraceLevel.Info, "ShowHelp:" + url + "Param=" + parameter + ";Cmd=" + command + ";Caller=" + StackHandler.GetCaller());

            if (!string.IsNullOrEmpty(url) && File.Exists(url))
            {
                Help.ShowHelp(parent, url, command, parameter);
            }
            else
            {
                ShowTroubleShooting(parent, HelpNavigator.Topic);
            }
        }

        public static void ShowOwnNumberHelp(Control parent, string url, HelpNavigator command, object parameter)
        {
            logger.Log(TraceLevel.Info, "ShowOwnNumberHelp:" + url + ";Param=" + parameter + ";Cmd=" + command + ";Caller=" + StackHandler.GetCaller());
             
            // The given file is used only when IsQualaliaProfessional is set and the file exists.
            // In every other case the inbuilt help file is opened at the own-number topic.
            if (EnvironmentData.GetInstance().Product.IsQualaliaProfessional && !string.IsNullOrEmpty(url) && File.Exists(url))
            {
                ShowHelp(parent, url, command, parameter);
            }
            else
            {
                var param = "OwnNumber_";                

                url = EnvironmentData.GetInstance().Languages.HelpfileMobileConnectInbuilt;
             
                // For example, with the culture "de-DE" the topic becomes
                // "HTML/OwnNumber_de-DE.htm".
                param = "HTML/" + ChangeParam(url, param) + ".htm";

                logger.Log(TraceLevel.Info, "ShowOwnNumberHelp:" + url + ";Param=" + param);
                Help.ShowHelp(parent, url, HelpNavigator.Topic, param);
            }            
        }

        /// <summary>
        /// Uses the same fallback as ShowHelp, but opens the index of the file.
        /// </summary>
        public static void ShowHelpIndex(Control parent, string url)
        {
            logger.Log(TraceLevel.Info, "ShowHelpIndex:" + url + ";Caller=" + StackHandler.GetCaller());

            if (!string.IsNullOrEmpty(url) && File.Exists(url))
            {
                Help.ShowHelpIndex(parent, url);
            }
            else
            {
                ShowTroubleShooting(parent, HelpNavigator.Topic);
            }
        }

        /// <summary>
        /// Passes the caller's command through; both callers use HelpNavigator.Topic. If the
        /// inbuilt help file is also absent, only an error is logged and nothing is shown.
        /// </summary>
        private static void ShowTroubleShooting(Control parent, HelpNavigator command)
        {
            var param = "TroubleShooting_";
            var url = EnvironmentData.GetInstance().Languages.HelpfileMobileConnectInbuilt;

            param = "HTML/" + ChangeParam(url, param) + ".htm";            

            if (!string.IsNullOrEmpty(url) && File.Exists(url))
            {
                logger.Log(TraceLevel.Info, "ShowTroubleShooting:" + url + "Param=" + param + ";command=" + command);
                Help.ShowHelp(parent, url, command, param);
            }
            else
            {
                logger.Log(TraceLevel.Error, "ShowTroubleShooting:" + url);
            }
        }


        /// <summary>
        /// Appends the current localized culture name to the prefix. For example,
        /// "TroubleShooting_" with "en-GB" gives "TroubleShooting_en-GB".
        /// </summary>
        private static string ChangeParam(string url, string myParam)
        {            
            myParam = myParam + EnvironmentData.GetInstance().Languages.LocalizedCulture.Name;

            return myParam;
        }

        /// <summary>
        /// Returns true with the chosen path only when the user confirmed and a name is present;
        /// otherwise filename stays empty. FilterIndex is one-based, so 1 selects the first filter.
        /// The using block disposes the dialog.
        /// </summary>
        public static bool SaveFile(string title, string defaultExt, string initialDirectory, string filter, out string filename)
        {
            filename = string.Empty;

            using (var dlg = new SaveFileDialog())
            {
                dlg.CheckPathExists = true;
                dlg.Title = title;
                dlg.DefaultExt = defaultExt;

                if (!string.IsNullOrEmpty(filter))
                {
                    dlg.Filter = filter;
                    dlg.FilterIndex = 1;
                }

                dlg.InitialDirectory = initialDirectory;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    if (!string.IsNullOrEmpty(dlg.FileName))
                    {
                        filename = dlg.FileName;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Works like SaveFile, but the dialog requires an existing file and a single selection.
        /// The path is checked again with File.Exists before it is returned.
        /// </summary>
        public static bool ReadFile(string title, string defaultExt, string initialDirectory, string filter, out string filename)
        {
            filename = string.Empty;

            using (var dlg = new OpenFileDialog())
            {
                dlg.CheckPathExists = true;
                dlg.CheckFileExists = true;
                dlg.Multiselect = false;
                dlg.Title = title;
                dlg.DefaultExt = defaultExt;

                if (!string.IsNullOrEmpty(filter))
                {
                    dlg.Filter = filter;
                    dlg.FilterIndex = 1;
                }

                dlg.InitialDirectory = initialDirectory;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    if (!string.IsNullOrEmpty(dlg.FileName) && File.Exists(dlg.FileName))
                    {
                        filename = dlg.FileName;
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region Error Handling
        /// <summary>
        /// The message text is the Param of the OneParamException when ex or its direct inner
        /// exception is one, otherwise ex.ToString(), followed by a blank line and "Program
        /// error!". Only one level of InnerException is checked. If building or showing the message
        /// fails, the text of that second exception is shown instead.
        /// </summary>
        public static void ReportInitialisationError(Exception ex)
        {
            try
            {
                string msg;
                OneParamException oe = ex as OneParamException;
                if (oe != null)
                {
                    msg = oe.Param;
                }
                else if (ex.InnerException is OneParamException)
                {
                    oe = (OneParamException)ex.InnerException;
                    msg = oe.Param;
                }
                else
                {
                    msg = ex.ToString();
                }

                msg = msg + Environment.NewLine + Environment.NewLine + "Program error!";

                DisplayErrorMessage(msg);
            }
            catch (Exception ie)
            {
                DisplayErrorMessage(ie.ToString());
            }
        }

        // Returns true if the message box is shown
        public static bool ReportError(Exception ex)
        {
            // A null ex is replaced by an ArgumentNullException, which reaches the final else
            // branch and shows the InternalException record together with the details.
            if (ex == null)
            {
                ex = new ArgumentNullException("ex", "ReportError: no exception specified!");
            }

            // The default "OK" is not empty, so ShowMessage uses the Close caption in every branch
            // except a GenericException whose Button is empty.
            string buttonNames = "OK"; 
            string msgText = string.Empty;
            string title = DisplayMessages.title;
            bool show = true;
            IQualaliaMessage msg;
            MessageID id;
            bool customCaption = false;
            MessageBoxIcon useIcon = MessageBoxIcon.Error;
            string insert;

            try
            {
                // insert holds the full exception text plus the calling method. It is always
                // logged but only shown in the InternalException fallback.
                insert = ex + Environment.NewLine + "Caller=" + StackHandler.GetCaller();
                logger.Log(TraceLevel.Info, "ReportError:" + insert);

                // Order matters: the more specific types are tested before QualaliaException and
                // GenericException, so if any of them derive from those, the later branch would
                // catch them first when moved up.
                if (ex is OneParamException)
                {
                    customCaption = true;

                    OneParamException oe = (OneParamException)ex;
                    id = oe.Id;
                    // ReadQualaliaMessage sets show and the icon from the record, and replaces
                    // title only when the record has a caption.
                    msg = ReadQualaliaMessage(id, ref title, out show, out useIcon);
                    // Param fills {0}. For example, "File {0} not found" with Param "a.txt" gives
                    // "File a.txt not found".
                    msgText = String.Format(msg.Text, oe.Param);
                }
                else if (ex is MultipleInsertsException)
                {
                    MultipleInsertsException ee = ((MultipleInsertsException)ex);
                    id = (ee.Id);
                    msg = ReadQualaliaMessage(id, ref title, out show, out useIcon);

                    // Placeholders are replaced by plain string substitution, not String.Format,
                    // so unmatched placeholders stay as they are. For example, "{0} of {1}" with
                    // Params "3" and "10" gives "3 of 10".
                    int index = 0;
                    msgText = msg.Text;
                    foreach (string p in ee.Params)
                    {
                        msgText = msgText.Replace("{" + index + "}", p);
                        index++;
                    }
                }
                else if (ex is SmsErrorException)
                {
                    SmsErrorException ee = (SmsErrorException)ex;
                    id = (ee.Id);
                    msg = ReadQualaliaMessage(id, ref title, out show, out useIcon);
                    msgText = String.Format(msg.Text, ee.Param);
                }
                else if (ex is UsageException)
                {
                    customCaption = true;

                    UsageException ue = (UsageException)ex;
                    id = ue.Id;
                    msg = ReadQualaliaMessage(id, ref title, out show, out useIcon);
                    // {0} receives Current and {1} receives Limit, both converted with ToString.
                    msgText = string.Format(msg.Text, ue.Current.ToString(), ue.Limit.ToString());
                }
                else if (ex is ContactsException)
                {
                    ContactsException ce = (ContactsException)ex;
                    id = ce.Id;
                    msg = ReadQualaliaMessage(id, ref title, out show, out useIcon);
                    msgText = msg.Text;
                    // Only the NoSpaceOnSIM record gets the capacity inserted; other contact
                    // records are shown unchanged.
                    if (id == MessageID.NoSpaceOnSIM)
                    {
                        msgText = string.Format(msgText, ce.Capacity.ToString());
                    }
                }
                else if (ex is QualaliaException)
                {
                    customCaption = true;

                    QualaliaException ce = (QualaliaException)ex;
                    id = ce.Id;
                    msg = ReadQualaliaMessage(id, ref title, out show , out useIcon);
                    msgText = msg.Text;
                }

                else if (ex is RemotingException)
                {
                    id = MessageID.RemotingException;
                    msg = ReadQualaliaMessage(id, ref title, out show, out useIcon);
                    msgText = msg.Text;
                }

                else if (ex is GenericException)
                {
                    // A GenericException carries its own text, caption, icon and button value and
                    // never reads a record; show is forced to true.
                    var ge = (GenericException)ex;
                    show = true;
                    customCaption = true;

                    msgText = ge.Msg;
                    title = ge.Title;
                    useIcon = ge.Icon;
                    buttonNames = ge.Button;
                }

                else
                {
                    id = MessageID.InternalException;
                    msg = ReadQualaliaMessage(id, ref title, out show, out useIcon);
                    msgText = msg.Text;

                    msgText = msgText + Environment.NewLine + insert;
                }

                // An empty caption, from either a GenericException or a record, falls back to the
                // default title.
                if (string.IsNullOrEmpty(title))
                {
                    title = DisplayMessages.title;
                }

                // The caption is passed through StringsResolverProxy before it is displayed.
                title = StringsResolverProxy.GetString(title);
                logger.Log(TraceLevel.Info, "Show: {0}; ReportError:{1}", show, msgText);

                if (show)
                {
                    // customCaption is passed as the topMost argument, so the OneParam, Usage, Qualalia
                    // and Generic errors open top-most.
                    ShowMessage(msgText, title, useIcon, customCaption, buttonNames);
                }

                // Returns the record's Show flag, or true for a GenericException. Any exception
                // while building or showing the box is logged and reported as false.
                return show;
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
                return false;
            }
        }

        /// <summary>
        /// button is only tested for emptiness: empty gives the OK caption and anything else the
        /// Close caption. Its own text is never shown.
        /// </summary>
        private static void ShowMessage(string msg, string title, MessageBoxIcon icon, bool topMost, string button)
        {
            string buttonName;

            if (string.IsNullOrEmpty(button))
            {
                buttonName = ButtonOK;
            }
            else
            {
                buttonName = ButtonClose;
            }

            DisplayMessageWithOneButton(title, msg, icon, topMost, buttonName); 
        }

        /// <summary>
        /// title is passed by ref so that the caller's default survives when the record has no
        /// caption.
        /// </summary>
        private static IQualaliaMessage ReadQualaliaMessage(MessageID id, ref string title, out bool show, out MessageBoxIcon useIcon)
        {
            IQualaliaMessage msg = EnvironmentData.GetInstance().Languages.ReadMessage(id);
            show = msg.Show;
            useIcon = msg.Icon;

            if (!string.IsNullOrEmpty(msg.Caption))
            {
                title = msg.Caption;
            }

            return msg;
        }

        /// <summary>
        /// Formats the record with one insert and shows it as an error, only when the record's Show
        /// flag is set. The box always uses the default title, not the record's caption.
        /// String.Format throws FormatException if the text refers to an index above {0}, and this
        /// method does not catch it.
        /// </summary>
        public static void ReportError(MessageID id, string insert)
        {
            IQualaliaMessage msg = EnvironmentData.GetInstance().Languages.ReadMessage(id);
            string msgText = string.Format(msg.Text, insert);

            logger.Log(TraceLevel.Verbose, "ReportError: " + id + ":" + insert);

            if (msg.Show)
            {
                DisplayErrorMessage(msgText);
            }
        }
        #endregion
    }
}
