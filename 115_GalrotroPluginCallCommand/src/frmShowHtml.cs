/*
 * Shows a local HTML page in an embedded browser and turns clicks on specially marked links into
 * application commands instead of page loads. The constructor builds a file URI from the given
 * path and navigates to it. On every navigation, the Navigating handler inspects the document's
 * active element. If its id starts with the marker prefix, the last path segment of its href is
 * split on '#' into a verb and an argument. ExecuteCommand then dispatches that pair to plugin
 * commands, user programs, reflection calls, the publisher or a new program, and the navigation is
 * cancelled.
 */
namespace Galrotro.Plugin.CallCommand
{
    using Galrotro.Api;
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Galrotro.Base.Contracts;
    using Galrotro.DataAccessor;
    using Galrotro.LogEngine;
    using Galrotro.Platform;

    public class frmShowHtml : Form
    {
        //*************************************************************
        // Methods
        //*************************************************************

        public frmShowHtml(string title, string pathName)
        {
            // Designer setup must run first because the OK button and browser fields are created
            // there.
            this.InitializeComponent();

            this.btnOK.Text = "OK";
            this.Text = title;

            // The path is appended to the file scheme prefix, so pathName must be a local file
            // path that forms a valid URI, or the Uri constructor throws.
            Uri url = new Uri(CommonStrings.FileUriScheme + pathName);

            this.webBrowser1.Url = url;
            this.webBrowser1.Navigate(url);
        }

        public frmShowHtml()
            : this(string.Empty, string.Empty)
        { }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Setting OK here replaces the Cancel value the designer gave the button, and hiding
            // rather than closing leaves the form instance reusable.
            this.DialogResult = DialogResult.OK;
            this.Hide();
        }

        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                tracer.WriteTraceLine(string.Format("webBrowser1_DocumentCompleted: {0}", e.Url));
            }
        }

        /// <summary>
        /// Only links whose id starts with the marker prefix are treated as commands. Other links
        /// go through ExplicitBrowserInstance, which always returns false, so they navigate
        /// normally. For example, an href ending in "/startprogram#Mail" yields the command
        /// "startprogram#Mail".
        /// </summary>
        private void webBrowser1_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    tracer.WriteTraceLine(string.Format("webBrowser1_Navigating: {0}", e.Url));

                    HtmlDocument doc = this.webBrowser1.Document;

                    if (doc != null)
                    {
                        HtmlElement elem = doc.ActiveElement;

                        if (elem != null)
                        {
                            string id = elem.GetAttribute("id");
                            string href = elem.GetAttribute("href");

                            if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(href) &&
                                id.StartsWith(MisaliaId, StringComparison.Ordinal))
                            {
                                // The text after the last '/' is the command. A '/' at index 0, or
                                // no '/' at all, gives last <= 0 and takes the error branch.
                                int last = href.LastIndexOf('/');

                                if (last > 0)
                                {
                                    string command = href.Substring(last + 1);
                                    tracer.WriteTraceLine(string.Format("=> {2} id={0} href={1}", id, href, command));

                                    ExecuteCommand(tracer, command);

                                    // Cancelling keeps the browser on the current page, because
                                    // the href only carries a command.
                                    e.Cancel = true;
                                }
                                else
                                {
                                    tracer.WriteErrorLine(string.Format("id={0} href={1}", id, href));
                                    e.Cancel = true;
                                }
                            }
                            else
                            {
                                tracer.WriteTraceLine("No id");

                                e.Cancel = ExplicitBrowserInstance(href);
                            }
                        }
                        else
                        {
                            tracer.WriteTraceLine("No active element");
                        }
                    }
                    else
                    {
                        tracer.WriteTraceLine("No webBrowser1.Document");
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                    e.Cancel = true;
                }
            }
        }

        private static bool ExplicitBrowserInstance(string href)
        {
            bool cancel = false;

            return cancel;
        }

        /// <summary>
        /// The command is "verb#argument". The verb is matched case-insensitively against the
        /// lowercase constants, while the argument keeps its case. For example, "UI#Refresh" runs
        /// plugin command "Refresh". A verb that matches no case does nothing. Any text after a
        /// second '#' is ignored.
        /// </summary>
        private static void ExecuteCommand(Tracer tracer, string command)
        {
            string[] arry = command.Split(new char[] { '#' });

            string command1 = arry[0];
            string command2 = arry[1];

            switch (command1.ToLowerInvariant())
            {
                case CommandUi:
                    {
                        // This exact argument is redirected to a differently named plugin command;
                        // the comparison is case-sensitive.
                        if (command2 == "CallChangeAccountType")
                        {
                            Plugin.ExecuteCommand("OpenChangeAccountTypeCommand");
                        }
                        else
                        {
                            Plugin.ExecuteCommand(command2);
                        }
                    }
                    break;

                case CommandStartProgram:
                    {
                        CallProgram(tracer, command2);
                    }
                    break;

                case CommandStartPlugin:
                    {
                        // The verb keeps its original casing here. For example, "StartPlugin#Foo"
                        // produces the string "StartPlugin/Foo" for Reflections.CallMethod.
                        string callbackCommand = command1 + '/' + command2;

                        Reflections.CallMethod(tracer, (callbackCommand), string.Empty);
                    }
                    break;

                case CommandPublish:
                    {
                        // The argument is "key=value". For "a=b=c" only "a" and "b" are used, and
                        // with no '=' the access to parts[1] throws.
                        string[] parts = command2.Split(new char[] { '=' });

                        CallbackEventArgs args = new CallbackEventArgs(parts[0], parts[1]);

                        Galrotro.DataAccessor.Customization.Publisher.Publish(args);
                    }
                    break;

                case CommandLocalFile:
                    {
                        // A fresh GUID gives each launched program a unique name, plus "T" and
                        // "TT" prefixed variants of it.
                        string name = Guid.NewGuid().ToString();
                        QualaliaProgram program = new QualaliaProgram(name, command2,
                            string.Empty, L0Reminder.Unspecified, "T" + name, "TT" + name);

                        program.Start(MisaliaSettings.Profile);
                    }
                    break;
            }
        }

        /// <summary>
        /// Looks the argument up by key among the profile's user buttons. It starts the program
        /// only when the entry exists and the plugin reports it startable, and logs an error
        /// otherwise.
        /// </summary>
        private static void CallProgram(Tracer tracer, string param)
        {
            QualaliaProgram program = MisaliaSettings.Profile.UserButtons[param];

            if (program != null)
            {
                if (Plugin.IsStartable(tracer, program))
                {
                    MisaliaSettings.Profile.UserButtons.Start(param, MisaliaSettings.Profile);
                }
                else
                {
                    tracer.WriteErrorLine(string.Format("QualaliaProgram {0} not startable!", param));
                }
            }
            else
            {
                tracer.WriteErrorLine(string.Format("QualaliaProgram {0} not found!", param));
            }
        }

        private void webBrowser1_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                tracer.WriteTraceLine(string.Format("webBrowser1_Navigated: {0}", e.Url));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Disables drag-and-drop, the context menu and shortcuts, and suppresses script errors. It
        /// also hooks the three navigation handlers. btnOK is both AcceptButton and CancelButton,
        /// so Enter and Escape both trigger it.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmShowHtml));
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.AllowWebBrowserDrop = false;
            resources.ApplyResources(this.webBrowser1, "webBrowser1");
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser1.MinimumSize = new System.Drawing.Size(23, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.ScriptErrorsSuppressed = true;
            this.webBrowser1.ScrollBarsEnabled = false;
            this.webBrowser1.WebBrowserShortcutsEnabled = false;
            this.webBrowser1.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webBrowser1_Navigating);
            this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            this.webBrowser1.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.webBrowser1_Navigated);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // frmShowHtml
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnOK;
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.webBrowser1);
            this.Name = "frmShowHtml";
            this.ResumeLayout(false);

        }

        //*************************************************************
        // Data
        //*************************************************************

        private const string MisaliaId = "misalia";
        /// <summary>
        /// Kept lowercase because ExecuteCommand compares them with ToLowerInvariant output.
        /// </summary>
        private const string CommandUi = "ui";
        private const string CommandStartProgram = "startprogram";
        private const string CommandStartPlugin = "startplugin";
        private const string CommandPublish = "publish";
        private const string CommandLocalFile = "localfile";
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.Button btnOK;
    }
}
