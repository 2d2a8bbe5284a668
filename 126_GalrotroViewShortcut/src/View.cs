/*
 * Hosts one ProgramGroupContainer inside a top-down flow panel and serves it as a program view. It
 * mirrors a program list into the container's controls and relays the container's selection and
 * checked-state events to this view's subscribers, logging each one. It also opens file dialogs
 * for picking or browsing programs. The container is built by InitializeComponent during
 * construction, and nearly every member uses it without a null check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.Core.Contracts;
using Galrotro.DataAccessor;
using Galrotro.View.Shared;
using System.IO;

using ProgramCheckedChangedEventHandler =
    System.EventHandler<Galrotro.Contracts.Model.
        CheckedStateChangedEventArgs<Galrotro.Core.Contracts.IProgram>>;

namespace Galrotro.View.Shortcut
{
	internal sealed class View : FlowLayoutPanel, IEnhancedProgramView
	{
		/// <summary>
		/// Backing delegate for SelectedProgramChanged, invoked by OnSelectedProgramChanged.
		/// </summary>
		EventHandler<ProgramEventArgs> selectedProgramChanged;
        /// <summary>
        /// Backing delegate for ShowAsShortcutChanged, invoked by OnShowAsShortcutChanged.
        /// </summary>
        ProgramCheckedChangedEventHandler itemCheckedChanged;

	    private static readonly UserInterfaceLog Logger = UserInterfaceLog.GetLogger();
	    private readonly IDisplayResolution displayDimensions;
	    private ProgramGroupContainer container;

        public event EventHandler<ProgramEventArgs> SelectedProgramChanged
        {
			add 
            {
                selectedProgramChanged += value;
            }
			remove 
            {
                selectedProgramChanged -= value;
            }
        }

        public event ProgramCheckedChangedEventHandler ShowAsShortcutChanged
        {
			add 
            {
                itemCheckedChanged += value;
            }
			remove 
            {
                itemCheckedChanged -= value;
            }
        }

		public UserControl UserControl
		{
			// Always returns null.
			get { return null; }
		}

        public View(IDisplayResolution displayResolutionProvider)
		{
            displayDimensions = displayResolutionProvider;
			InitializeComponent();
		}
        
        public void Init()
        {
            if (container == null)
            {
                return;
            }

            // Deletes the entry at index 0 through its program item on each pass, until the
            // container reports no entries.
            while (container.Count > 0)
            {
                var c = container[0] as ProgramControl;

                if (c != null)
                {
                    container.Delete(c.Item);
                }
            }
        }

		public IProgram SelectedProgram
		{
			get { return container.SelectedItem; }
		}

		/// <summary>
		/// Reuses existing controls by position and skips invisible programs. For example, with
		/// five controls and four programs of which one is invisible, the first three controls
		/// receive the visible programs and the two leftovers are deleted.
		/// </summary>
		public void UpdateProgramList(IEnumerable<IProgram> programs)
		{
            int newIndex = 0;

            foreach (var o in programs)
            {
                if (o.IsVisible == false)
                {
                    continue;
                }

                // newIndex counts only visible programs, so it names the slot that the next
                // visible program takes.
                var control = container[newIndex] as ProgramControl;

                if (control == null)
                {
                    // AddProgram still ignores a program equal to one already held.
                    AddProgram(o);
                }
                else
                {
                    control.Item = o;
                    control.UpdateContent();
                }

                newIndex++;
            }

            // Deletes surplus controls beyond the last visible program, always at the same index,
            // because each delete shifts the rest forward.
            while (container.Count > newIndex)
            {
                var c = container[newIndex] as ProgramControl;

                if (c != null)
                {
                    container.Delete(c.Item);
                }

                // Once the surplus is gone, selection is reset so it cannot refer to a deleted
                // entry.
                if (container.Count <= newIndex)
                {
                    container.ResetSelection();
                }
            }
		}

		public void ProgramMoved(PriorizationDirection direction, IProgram program)
		{
            container.Reorder(direction, program);
		}

		public string SelectNewProgram()
		{
			// Unlike BrowseSelectedProgram, this dialog sets no starting directory or file. It
			// returns null on cancel.
			var browser = new OpenFileDialog();

            if (browser.ShowDialog() != DialogResult.OK)
			{
				return null;
			}

			return browser.FileName;
		}

		public void AddProgram(IProgram program)
		{
			// Duplicates are detected with the incoming program's Equals against every current
			// item.
			foreach (IProgram p in container.Items)
			{
				if (program.Equals(p))
				{
					return;
				}
			}

			Logger.Log(TraceLevel.Verbose, "Adding program to view: {0}", program);
			container.Add(program);
		}

		public void UpdateProgram(IProgram program)
		{
			container.UpdateProgram(program);
		}

		public string BrowseSelectedProgram()
		{
			if (SelectedProgram != null)
			{
				var browser = new OpenFileDialog();

				string path = SelectedProgram.Path;

                // When another VPN location is configured, the dialog starts there instead of at
                // the selected program's path.
                if (MisaliaSettings.Profile.VPN.UseOtherVPN && !string.IsNullOrEmpty(MisaliaSettings.Profile.VPN.Location))
                {
                    path = MisaliaSettings.Profile.VPN.Location;
                }

				browser.RestoreDirectory = true;

                if (!string.IsNullOrEmpty(path))
				{
					// Splits the path so the dialog opens in its folder with the file name
					// prefilled.
					browser.FileName = Path.GetFileName(path);
					browser.InitialDirectory = Path.GetDirectoryName(path);
				}
				else
				{
					browser.InitialDirectory =
						Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
				}

				if (browser.ShowDialog() == DialogResult.OK)
				{
					return browser.FileName;
				}

				return null;
			}

			// Empty string means nothing was selected, while null above means the dialog was
			// cancelled.
			return string.Empty;
		}

		private void OnSelectedProgramChanged()
		{
            // Raised only when there are subscribers, so nothing is logged otherwise.
            if (selectedProgramChanged != null)
            {

                Logger.Log(TraceLevel.Info, "Shortcut selected: {0}", container.SelectedItem);

                selectedProgramChanged(this, new ProgramEventArgs(container.SelectedItem));
            }
		}

        private void OnShowAsShortcutChanged(CheckedStateChangedEventArgs<IProgram> e)
		{
			// Unlike the selection event, this is logged even when no one is subscribed.
			Logger.Log(TraceLevel.Info, "Show as shortcut changed: {0}=>{1}",
			    e.Checked, e.Item);
            
			if (itemCheckedChanged != null)
			{
				itemCheckedChanged(this, e);
			}
		}

		private void InitializeComponent()
		{
            SuspendLayout();

            container = new ProgramGroupContainer();

            container.SelectedItemChanged += ProgramClicked;

		    container.CheckedChanged += ShowAsShortcutClicked;

		    int width = (int)(605f * displayDimensions.GuiScaleFactor.Width) + 
                10;

		    container.MinimumSize = new System.Drawing.Size(width, 0);

			AutoSize = true;

			WrapContents = false;

            FlowDirection = FlowDirection.TopDown;

			Controls.Add(container);

            ResumeLayout();
		}

        private void ProgramClicked(object sender, EventArgs e)
		{
			OnSelectedProgramChanged();
		}

		private void ShowAsShortcutClicked(object sender, CheckedStateChangedEventArgs<IProgram> e)
		{
			OnShowAsShortcutChanged(e);
		}

        #region IView Members
        /// <summary>
        /// Forwards the interface's visibility to the panel's own Visible property.
        /// </summary>
        bool IView.Visible
        {
            get
            {
                return Visible;
            }
            set
            {
                Visible = value;
            }
        }

        /// <summary>
        /// Forwards the interface's enabled state to the panel's own Enabled property.
        /// </summary>
        bool IView.Enabled
        {
            get
            {
                return Enabled;
            }
            set
            {
                Enabled = value;
            }
        }
        #endregion
    }
}
