/*
 * Shows a list of program controls with an up/down panel beside it, and passes user actions back
 * to the presenter as events. The presenter pushes data in through UpdateProgramList, AddProgram,
 * UpdateProgram and ProgramMoved, and all of these act on the one ProgramGroupContainer built in
 * InitializeComponent. Selection, checkbox and settings events from that container are raised
 * again as SelectedProgramChanged, ShowAsShortcutChanged and ShowSettingsDialog. Subscribers to
 * MoveSelectedItem are attached directly to the up/down panel. The constructor must store the
 * display and tooltip dependencies before InitializeComponent runs, because building the controls
 * reads both.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Galrotro.View.Shared;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shortcut;

namespace Galrotro.Gui.View.Shortcut
{
    /// <summary>
    /// Implementation of a view for Galrotro Office.
    /// <para />
    /// An ProgramView is the filled GUI (which is filled with its contents in the presenter)
    /// </summary>
    internal sealed class ShortcutsView : FlowLayoutPanel, Gui.Interfaces.View.IEnhancedProgramView, IMinimumWidthRequired
    {
        /// <summary>
        /// Shared logger for the selection, checkbox and add messages written below.
        /// </summary>
        private static readonly UserInterfaceLog Logger = UserInterfaceLog.GetLogger();
        /// <summary>
        /// Holds one control per visible program; every list operation in this view goes through
        /// it, and it is created during construction.
        /// </summary>
        private ProgramGroupContainer container;
        /// <summary>
        /// Wraps the container so that it stacks top-down to the left of the up/down panel.
        /// </summary>
        private FlowLayoutPanel containerPanel;

        public event Action<Core.Contracts.IProgram> SelectedProgramChanged;

        public event Action<CheckedStateChangedEventArgs<Core.Contracts.IProgram>> ShowAsShortcutChanged;

        public event Action<Core.Contracts.IProgram> ShowSettingsDialog;


        /// <summary>
        /// selected program in the gui view
        /// </summary>
        public Core.Contracts.IProgram SelectedProgram
        {
            // Reads the container's current selection on each call instead of caching it.
            get { return this.container.SelectedItem; }
        }

        /// <summary>
        /// Updates the list of the programs
        /// </summary>
        public void UpdateProgramList(IEnumerable<Core.Contracts.IProgram> programs)
        {
            // i counts only visible programs and is also the container slot to fill next, so
            // hidden programs neither take a slot nor shift one.
            int i = 0;
            foreach (var program in programs)
            {
                if (program.IsVisible)
                {
                    // A slot holding a ProgramControl is reused by swapping in the new item and
                    // refreshing its content; otherwise the program is appended through
                    // AddProgram.
                    var existingControl = container[i] as ProgramControl;
                    if (existingControl == null)
                    {
                        this.AddProgram(program);
                    }
                    else
                    {
                        existingControl.Item = program;
                        existingControl.UpdateContent();
                    }
                    i++;
                }
            }

            // Removes the controls left over past the last visible program; for example, 4
            // existing controls and 3 visible programs update slots 0 to 2, then delete slot 3 by
            // its item.
            while (container.Count > i)
            {
                var existingControl = container[i] as ProgramControl;
                if (existingControl != null)
                {
                    container.Delete(existingControl.Item);
                }

                // Once the count has shrunk to i, the selection is reset, since the selected
                // control may have been among those removed.
                if (container.Count <= i)
                {
                    container.ResetSelection();
                }
            }
        }

        /// <summary>
        /// Shows a filedialog for a given file
        /// </summary>
        public string SelectNewProgram()
        {
            // Returns null when the dialog closes with anything but OK, otherwise the path the
            // user chose.
            var openFileDialog = new OpenFileDialog();
            if (openFileDialog.ShowDialog() != DialogResult.OK)
            {
                return null;
            }

            return openFileDialog.FileName;
        }

        /// <summary>
        /// update the program control list by adding a new program, just if the program is not already contained
        /// </summary>
        public void AddProgram(Core.Contracts.IProgram program)
        {
            // Duplicates are found with program.Equals against each item already shown, so the
            // same program is never added twice and only real additions are logged.
            foreach (var item in container.Items)
            {
                if (program.Equals(item))
                {
                    return;
                }
            }
            Logger.Log(TraceLevel.Verbose, "Adding program to view: {0}", program);
            container.Add(program);
        }

        public void UpdateProgram(Core.Contracts.IProgram program)
        {
            container.UpdateProgram(program);
        }

        /// <summary>
        /// Raises the <see cref="SelectedProgramChanged"/>. event
        /// </summary>
        private void OnSelectedProgramChanged()
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation; nothing is logged when no one listens.
            var programChanged = SelectedProgramChanged;
            if (programChanged != null)
            {
                Logger.Log(TraceLevel.Info, "Shortcut selected: {0}", this.container.SelectedItem);
                programChanged(this.container.SelectedItem);
            }
        }

        /// <summary>
        /// Raises the <see cref="ShowAsShortcutChanged"/>. event
        /// </summary>
        private void OnShowAsShortcutChanged(CheckedStateChangedEventArgs<Core.Contracts.IProgram> e)
        {
            // Unlike a selection change, the checkbox change is logged even when there are no
            // subscribers.
            Logger.Log(TraceLevel.Info, "Show as shortcut changed: {0}=>{1}", e.Checked.ToString(), e.Item);
            var shortcutChanged = ShowAsShortcutChanged;
            if (shortcutChanged != null)
            {
                shortcutChanged(e);
            }
        }

        /// <summary>
        /// Builds the controls. The container, wired to the three handlers below, goes into
        /// containerPanel, which sits to the left of the up/down panel in this left-to-right,
        /// non-wrapping panel. The container's starting minimum width scales with the GUI: at a
        /// scale factor of 1.5 it is (int)907.5 + 10 = 917. This reads displayDimensions and
        /// managedToolTip, so both must already be set.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.container = new ProgramGroupContainer(managedToolTip);
            this.container.SelectedItemChanged += new EventHandler(this.ProgramClicked);
            this.container.CheckedChanged += new EventHandler<CheckedStateChangedEventArgs<Core.Contracts.IProgram>>(this.ShowAsShortcutClicked);
            container.SelectedItemChangeSettings += OnShowSettingsDialog;
			
            this.container.MinimumSize = new System.Drawing.Size((int)(605 * this.displayDimensions.GuiScaleFactor.Width) + 10 , 0);
            this.upDownPanel = new UpDownPanel(managedToolTip);

            upDownPanel.Visible = true;

            this.containerPanel = new System.Windows.Forms.FlowLayoutPanel()
            {
                // As in 015's PrioritiesView: under Mono the list's panel keeps the height that its AutoSize gives.
                Dock = Type.GetType("Mono.Runtime") != null ? System.Windows.Forms.DockStyle.None : System.Windows.Forms.DockStyle.Fill,
                AutoSize = true,
                FlowDirection = System.Windows.Forms.FlowDirection.TopDown,
                WrapContents = false
            };

            this.containerPanel.Controls.AddRange(new System.Windows.Forms.Control[] { this.container });

            this.AutoSize = true;
            this.WrapContents = false;
            this.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;

            this.Controls.AddRange(new Control[] { containerPanel, upDownPanel });
            this.ResumeLayout();
        }

        public void UpdateUpDownPanel(ListPosition position)
        {
            // ListPosition is used as flags: a lone item carries both First and Last, so both
            // buttons are disabled, while an item in the middle carries neither and gets both
            // buttons enabled.
            bool firstElement = (position & ListPosition.First) != 0;
            bool lastElement = (position & ListPosition.Last) != 0;

            this.upDownPanel.UpEnabled = !firstElement;
            this.upDownPanel.DownEnabled = !lastElement;
        }

		
		public void SetMinimumWidth(int width)
        {
            // Leaves 100 pixels plus the container's left and right margins free; with a width of
            // 1000 and margins totalling 6, the minimum becomes 894. Assigning only when the value
            // differs skips a redundant size change.
            var minSize = width - container.Margin.Size.Width - 100;
            if (this.container.MinimumSize.Width != minSize)
            {
                this.container.MinimumSize = new System.Drawing.Size(minSize, 0);
            }
        }
		
		
		/// <summary>
        /// Event handler to inform when the selected program has been changed (gui / user selection)
        /// </summary>
        private void ProgramClicked(object sender, EventArgs e)
        {
            this.OnSelectedProgramChanged();
        }

        /// <summary>
        /// Event handler to inform when the show as button gets clicked
        /// </summary>
        private void ShowAsShortcutClicked(object sender, CheckedStateChangedEventArgs<Core.Contracts.IProgram> e)
        {
            this.OnShowAsShortcutChanged(e);
        }

        private void OnShowSettingsDialog(Core.Contracts.IProgram program)
        {
            // Uses the same local-copy pattern as the other raisers, forwarding the program
            // carried by the container's settings event.
            var handler = ShowSettingsDialog;
            if (handler != null)
            {
                handler(program);
            }
        }

        /// <summary>
        /// Initializes a new instance of the ShortcutsView class.
        /// </summary>
        internal ShortcutsView(IDisplayResolution displayResolutionProvider, Gui.Interfaces.Model.IManagedToolTipLogicModel managedToolTip,
            Core.Contracts.ICoreInstanceProvider coreInstanceProvider)
        {
            // Both fields are read inside InitializeComponent, so they are assigned before it
            // runs.
            this.displayDimensions = displayResolutionProvider;
            this.managedToolTip = managedToolTip;
            this.InitializeComponent();
        }

        public void ProgramMoved(PriorizationDirection direction, Core.Contracts.IProgram program)
        {
            // The reordering is done by the container; the button states are not changed here and
            // are set only through UpdateUpDownPanel.
            this.container.Reorder(direction, program);
        }

        /// <summary>
        /// Subscriptions go straight to the up/down panel, so handlers receive the direction from
        /// its buttons without this view raising anything; the panel exists once the constructor
        /// has run.
        /// </summary>
        public event Action<PriorizationDirection> MoveSelectedItem
        {
            add
            {
                upDownPanel.MoveSelectedItem += value;
            }
            remove
            {
                upDownPanel.MoveSelectedItem -= value;
            }
        }

        public void Init()
        {
            if (container != null)
            {
                // Empties the list by deleting the first control, by its item, until none remain.
                while (container.Count > 0)
                {
                    var programControl = this.container[0] as ProgramControl;
                    if (programControl != null)
                    {
                        this.container.Delete(programControl.Item);
                    }
                }
            }
        }


        public UserControl UserControl
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The explicit IView members map straight onto this panel's own Control properties.
        /// </summary>
        bool IView.Visible
        {
            get
            {
                return this.Visible;
            }
            set
            {
                this.Visible = value;
            }
        }

        bool IView.Enabled
        {
            get
            {
                return this.Enabled;
            }
            set
            {
                this.Enabled = value;
            }
        }
        private readonly IDisplayResolution displayDimensions;
        private readonly Gui.Interfaces.Model.IManagedToolTipLogicModel managedToolTip;
        private UpDownPanel upDownPanel;
    }


}
