/*
 * Shows an incoming SMS in a message box set up from the semicolon-separated Parameter string,
 * read as title, icon path and button code in that order. A link clicked in the box goes to
 * LinkClicked, which checks the connection state and, if online, hands the address to OpenUrl. The
 * msgbox and linkClicked fields carry state from Execute and the click callback to the methods
 * they call, so a link can only be handled after Execute has built the box. Errors are traced
 * rather than thrown, and Execute returns the caught exception to its caller.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using QUALALIA;
using Galrotro.Base.Contracts;
using Galrotro.CommonDialogs;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.Plugin.ShowMessageBoxEx
{
    public class Plugin : IL0Plugin
    {
        /// <summary>
        /// Set by Execute and read by the LinkClicked callback, which changes it after the box is
        /// shown.
        /// </summary>
        private MessageBoxEx msgbox;
        #region IL0Plugin Members
        /// <summary>
        /// Holds the address from the last click so OpenUrl, which takes no argument, can read it.
        /// </summary>
        private string linkClicked = string.Empty;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~Plugin()
        {
            Dispose(false);
        }

        protected void Dispose(bool disposing)
        {
        }

        public string Parameter { get; set; }

        /// <summary>
        /// Only traces the configured Parameter and sets nothing up, so Parameter must already be
        /// assigned before Execute runs.
        /// </summary>
        public void Initialize()
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    tracer.WriteTraceLine(Parameter);
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        public string Name
        {
            get { return "ShowMessageBoxEx"; }
        }

        /// <summary>
        /// Returns null on success or the caught exception on failure. A null Parameter, or an SMS
        /// param of another type, ends in the catch block.
        /// </summary>
        public object Execute(object param)
        {
            using (Tracer tracer = new Tracer(param))
            {
                try
                {
                    SMS s = (SMS)param;

                    // Split always returns at least one element, so the title is always the first
                    // field, even when that field is empty.
                    string[] arrParams = Parameter.Split(';');

                    Font f = new Font("Galrotro Rg", 10);
                    string sTitle = CommonStrings.DefaultDisplayNameMainApplication;
                    if (arrParams.Length > 0)
                    {
                        sTitle = arrParams[0];
                    }

                    // LinkClicked is passed as the click callback, which is why the box is kept in
                    // a field and not a local.
                    msgbox = MessageBoxExManager.CreateMessageBox("", sTitle, s.Message, f, MessageBoxIcon.Asterisk,
                        true, LinkClicked);

                    #region Set Custom Icon
                    if (arrParams.Length > 1)
                    {
                        var sIconPath = arrParams[1];
                        if (!string.IsNullOrEmpty(sIconPath))
                        {
                            // Set icon path
                            EnvironmentData.GetInstance().FileSystem.SpecialFolder(arrParams[1], ref sIconPath);

                            //custom icon
                            if (File.Exists(sIconPath))
                            {
                                Icon ico = new Icon(sIconPath);
                                msgbox.CustomIcon = ico;
                            }
                        }
                    }
                    #endregion


                    MessageBoxButtons mBtn = MessageBoxButtons.OK;

                    #region Set Custom Buttons

                    mBtn = MessageBoxButtons.OK;

                    if (arrParams.Length > 2)
                    {
                        // A non-numeric third field makes Convert.ToInt32 throw before the box is
                        // shown. For example, "Title;;4" gives YesNo, while 0 or any unlisted code
                        // leaves OK.
                        int iButtonParameter = Convert.ToInt32(arrParams[2]);
                        if (iButtonParameter == 2) mBtn = MessageBoxButtons.AbortRetryIgnore;
                        if (iButtonParameter == 1) mBtn = MessageBoxButtons.OKCancel;
                        if (iButtonParameter == 5) mBtn = MessageBoxButtons.RetryCancel;
                        if (iButtonParameter == 4) mBtn = MessageBoxButtons.YesNo;
                        if (iButtonParameter == 3) mBtn = MessageBoxButtons.YesNoCancel;
                    }

                    #endregion

                    msgbox.AddButtons(mBtn);

                    msgbox.Show();

                    f.Dispose();

                    return null;
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                    return ex;
                }
            }
        }

        /// <summary>
        /// LinkClicked
        /// </summary>
        private void LinkClicked(string url)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // The address is stored before the connection check, so OpenUrl sees it even
                    // though CheckConnection may prompt the user first.
                    linkClicked = url;
                    // Clearing TopMost lets the connection prompt and the opened page come in
                    // front of the message box.
                    msgbox.TopMost = false;
                    if (CheckConnection())
                    {
                        OpenUrl();
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }


        /// <summary>
        /// Check if internet connection is available 
        /// </summary>
        private bool CheckConnection()
        {
            var bRet = false;
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    VMCAPI api = new VMCAPI();
                    api.Logging = false;

                    States qualaliaState = api.ReadStates();

                    // Only State.Connecting counts as online. Suspended may become online after
                    // the user agrees, and every other state reports that going online is not
                    // possible.
                    switch (qualaliaState.State)
                    {
                        case State.Connecting:
                            // already connected
                            tracer.WriteTraceLine("Connection already exists.");
                            bRet = true;
                            break;
                        case State.Suspended:
                            // Let the user decide and attempt a connection if the user agrees
                            bool res = DisplayMessages.AskUser(MessageID.SuspensionConnection);
                            // If the user declines, bRet stays false and no further message is
                            // shown.
                            if (res)
                            {
                                api.ConnectAndWait(10);
                                // The state is read again after ConnectAndWait, so success depends
                                // on the new state and not on that call's own outcome.
                                if (api.ReadStates().State == State.Connecting)
                                {
                                    tracer.WriteTraceLine("Connection successfully created.");
                                    bRet = true;
                                }
                                else
                                {
                                    tracer.WriteTraceLine("Creating connection failed.");
                                    DisplayMessage(MessageID.OnlineNotPossible);
                                }
                            }
                            break;
                        default:
                            tracer.WriteTraceLine("Connection not possible.");
                            DisplayMessage(MessageID.OnlineNotPossible);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while reading or changing the state counts as offline and shows
                    // the same message as the default case.
                    tracer.WriteErrorLine(ex);
                    tracer.WriteTraceLine("Connection not possible.");
                    DisplayMessage(MessageID.OnlineNotPossible);
                }

            }
            return bRet;
        }




        /// <summary>
        /// Display message box 
        /// </summary>
        /// <param name="messageId"></param>
        private void DisplayMessage(MessageID messageId)
        {
            DisplayMessages.DisplayMessage(messageId);
        }


        /// <summary>
        /// Open URL
        /// </summary>
        private void OpenUrl()
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    tracer.WriteTraceLine("Open: " + linkClicked);
                    // An empty address means nothing was clicked, so no process is started.
                    if (!string.IsNullOrEmpty(linkClicked))
                    {
                        Uri webUri;
                        if (!TryGetWebUri(linkClicked, out webUri))
                        {
                            tracer.WriteTraceLine("Link is not a web address and is not opened.");
                            return;
                        }
                        // AbsoluteUri passes the parsed, normalised form of the address and not
                        // the raw click text.
                        QualaliaProcess proc = new QualaliaProcess(webUri.AbsoluteUri);
                        proc.Start();
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Parses a link as an http or https address; links without a scheme are read as http.
        /// </summary>
        private static bool TryGetWebUri(string url, out Uri uri)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) &&
                !Uri.TryCreate("http://" + url, UriKind.Absolute, out uri))
            {
                return false;
            }
            return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
        }


        #endregion
    }
}
