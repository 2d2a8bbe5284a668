/*
 * Edits a shortcut to a local program, adding three integration checkboxes to the base dialog's
 * fields. The checkbox states convert to and from IntegrationOptions flags through the base
 * SetChecked and GetChecked helpers. OK is enabled only while both location and label are
 * non-empty. On OK, one %...% span in the path is expanded, and the dialog closes only if the
 * resulting file exists.
 */
using System;
using System.IO;
using System.Media;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;
using Galrotro.Resources;
using DialogResult = System.Windows.Forms.DialogResult;
using HelpEventArgs = System.Windows.Forms.HelpEventArgs;
using HelpNavigator = System.Windows.Forms.HelpNavigator;
using MessageID = Galrotro.Base.Contracts.MessageID;

namespace Galrotro.Gui.View.Shortcut
{
    internal class ShortcutSettingsProgram : ShortcutSettingsBase
    {
        internal IntegrationOptions Options
        {
            // Combines the three checkboxes into flags. For example, with notify and minimise
            // checked and start cleared, the result is NotifyIcon | MinimizeStart | NoIntegration.
            get { return GetChecked(chkNotify.Checked, IntegrationOptions.NotifyIcon) | GetChecked(chkStart.Checked, IntegrationOptions.AutoStart) | GetChecked(chkMinimise.Checked, IntegrationOptions.MinimizeStart); }
        }

        private CheckBox chkNotify;
        private CheckBox chkStart;
        private CheckBox chkMinimise;

        /// <summary>
        /// The base constructor has already built the fields and attached the button handlers. This
        /// class's private InitializeResources then adds the checkboxes and the change handlers.
        /// </summary>
        internal ShortcutSettingsProgram(IL2CoreGuiSeparation coreGuiSeparation)
            : base(coreGuiSeparation)
        {
            InitializeResources();
            ShortcutLocation.SetFocus();
        }

        /// <summary>
        /// The program's values are written to the fields in the base constructor, before the
        /// Contentchanged handlers exist. OnContentChanged is therefore called directly to set the
        /// initial OK state.
        /// </summary>
        internal ShortcutSettingsProgram(IL2CoreGuiSeparation coreGuiSeparation, IProgram program)
            : base(coreGuiSeparation, program.Path, program.Name, program.Tooltip, program.Arguments)
        {
            InitializeResources();
            InitializeValues(program);
            OnContentChanged(this, null);
            ShortcutLocation.SetFocus();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Sets focus again once the form is visible, in addition to the call in the
            // constructor.
            ShortcutLocation.SetFocus();
        }

        private void InitializeValues(IProgram app)
        {
            // The header string takes the program name as its format argument.
            Text = string.Format(Strings.ApplicationShortcutSettingsHeader, app.Name);

            chkNotify.Checked = SetChecked(app.Options, IntegrationOptions.NotifyIcon);
            chkStart.Checked = SetChecked(app.Options, IntegrationOptions.AutoStart);
            chkMinimise.Checked = SetChecked(app.Options, IntegrationOptions.MinimizeStart);
        }

        #region Initialize resources
        private void InitializeResources()
        {
            // OK stays disabled until a change handler or an explicit OnContentChanged call finds
            // both required fields filled.
            btnOK.Enabled = false;

            // Puts the four base fields in the panel first, so the checkboxes appended below come
            // after them, each on its own row.
            RebuildRows();

            // init optional controls
            chkNotify = new CheckBox
            {
                Dock = DockStyle.Bottom,
                Text = Strings.ApplicationShortcutNotify,
                Checked = false,
                AutoSize = true,
            };
            AddObject(chkNotify);

            chkStart = new CheckBox
            {
                Dock = DockStyle.Bottom,
                Text = Strings.ApplicationShortcutStart,
                Checked = false,
                AutoSize = true,
            };
            AddObject(chkStart);

            chkMinimise = new CheckBox
            {
                Dock = DockStyle.Bottom,
                Text = Strings.ApplicationShortcutMinimise,
                Checked = false,
                AutoSize = true,
            };
            AddObject(chkMinimise);

            // register event handlers
            ShortcutLocation.Contentchanged += OnContentChanged;
            ShortcutLabel.Contentchanged += OnShortcutNameChanged;
            HelpRequested += OnHelpRequest;
        }
        #endregion

        private bool EnableAccept()
        {
            return ((!string.IsNullOrEmpty(ShortcutLocation.Content)) && (!string.IsNullOrEmpty(ShortcutLabel.Content)));
        }

        #region events

        private void OnHelpRequest(object sender, HelpEventArgs hlpevent)
        {
            try
            {
                DisplayMessages.ShowHelp(this, coreGuiSeparation.EnvironmentLanguagesHelpfileMobileConnect, HelpNavigator.Topic, QualaliaHelpTopics.SettingsNewCustomProg);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A path with a %NAME% part is expanded before the existence check. For example,
        /// %APPDATA%\Tool\run.exe gives init 0 and end 8, so resolve is %APPDATA% and the name is
        /// APPDATA. The special-folder lookup is tried first, then the process environment
        /// variable.
        /// </summary>
        protected override void OnOkClick(object sender, EventArgs e)
        {
            var filename = ShortcutLocation.Content;
            if (filename.Contains("%"))
            {
                //environment variable => resolve
                var init = filename.IndexOf('%');
                var end = filename.LastIndexOf('%');
                // Needs a % at both ends. With a single %, init equals end, and the path is
                // checked unchanged.
                if (init >= 0 && end > init)
                {
                    var correct = string.Empty;
                    var resolve = filename.Substring(init, end - init + 1);
                    var environment = resolve.Replace("%", string.Empty);
                    bool resolved = coreGuiSeparation.EnvironmentFileSpecialFolder(environment, ref correct);
                    if (!resolved)
                    {
                        correct = Environment.GetEnvironmentVariable(environment);
                    }
                    // Every occurrence of the whole span, percent signs included, is replaced by
                    // the resolved value.
                    filename = filename.Replace(resolve, correct);
                }
            }
            // When the file is missing, an error is shown, OK is disabled and focus returns to the
            // path, and the dialog stays open.
            if (!File.Exists(filename))
            {
                DisplayMessages.ReportError(MessageID.FileMissing, filename);
                btnOK.Enabled = false;
                ShortcutLocation.SetFocus();
                return;
            }
            // Writes the expanded path back into the field, so ProgramLocation returns the
            // resolved path after the dialog closes.
            ShortcutLocation.Content = filename;

            Result = DialogResult.OK;
            Close();
        }

        private void OnContentChanged(object sender, EventArgs e)
        {
            btnOK.Enabled = EnableAccept();
        }

        private void OnShortcutNameChanged(object sender, EventArgs e)
        {
            // A beep when the label is longer than maxShortcutLength, the same limit the base sets
            // as the field's MaxLength.
            if (ShortcutLabel.Content.Length > maxShortcutLength)
            {
                SystemSounds.Beep.Play();
            }
            btnOK.Enabled = EnableAccept();
        }

        #endregion
    }
}
