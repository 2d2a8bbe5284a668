using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Core.Contracts;
using Galrotro.Platform;
using Galrotro.View.Shared;

namespace Galrotro.View.ShortcutBar
{
    /// <summary>
    /// Shortcuts bar
    /// </summary>
    internal sealed class ShortcutsBar : UserControl, IShortcutBarView
    {
        /// <summary>
        /// Singlee instance of the user interface log
        /// </summary>
        private static readonly UserInterfaceLog Logger = UserInterfaceLog.GetLogger();

        /// <summary>
        /// Number of items in a row
        /// </summary>
        private const int DefaultNumberOfItemsPerRow = 5;

        /// <summary>
        /// Default number of rows
        /// </summary>
        private const int DefaultNumberOfRows = 2;

        /// <summary>
        /// Flow layout used for organizing the controls
        /// </summary>
        private FlowLayoutPanel flowLayout;

        #region Construction

        /// <summary>
        /// Construct a shortcuts bar
        /// </summary>
        public ShortcutsBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initialise the user control
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // flowLayout
            // 
            flowLayout = new FlowLayoutPanel
                         {
                             TabStop = true,
                             TabIndex = 0,
                             FlowDirection = FlowDirection.LeftToRight,
                             WrapContents = true,
                             Dock = DockStyle.Fill,
                             Margin = new Padding(0),
                             Padding = new Padding(0),
                         };
            // 
            // shortcutsView
            // 
            TabStop = true;
            TabIndex = 0;
            BackColor = System.Drawing.Color.Transparent;
            Size = new System.Drawing.Size(417, 34);
            Controls.Add(flowLayout);
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        #region IShortcutBarView

        /// <summary>
        /// Initialise the view - nothing required here
        /// </summary>
        public void Init()
        {
            // No set-up is needed because everything is built in the constructor.
            return;
        }

        /// <summary>
        /// Update the shortcuts bar
        /// </summary>
        /// <param name="programs">New set of progams to display on the shortcut bar</param>
        public void UpdateShortcutsBar(IEnumerable<IProgram> programs)
        {
            // Controls are reused in order, so the nth visible program updates the nth existing
            // shortcut. Hidden programs take no slot, and surplus shortcuts are trimmed
            // afterwards.
            int controlIndex = 0;

            // Update or add a control for each visible program
            foreach (IProgram program in programs)
            {
                if (program.IsShortcutVisible)
                {
                    // No control at this index yet - need to add new control
                    if (flowLayout.Controls.Count <= controlIndex)
                    {
                        AddProgram(program);
                    }
                    else
                    {
                        // Update the existing control
                        ProgramShortcut control = (ProgramShortcut)flowLayout.Controls[controlIndex];
                        control.Update(program);
                    }

                    // Increment the index
                    controlIndex++;
                }
            }

            // Remove remaining program shortcuts that are non-visible.
            while (flowLayout.Controls.Count > controlIndex)
            {
                ProgramShortcut program = flowLayout.Controls[controlIndex] as ProgramShortcut;
                if (program != null)
                {
                    flowLayout.Controls.Remove(program);
                }
            }

            // Removing controls does not resize the bar, so the row count is recalculated here
            // once the set of shortcuts is final.
            CalculateNumberOfRows();
        }

        /// <summary>
        /// Add a shortcut to the shortcuts bar
        /// </summary>
        /// <param name="program">Program to add</param>
        public void AddProgram(IProgram program)
        {
            AddControl(program);
        }

        #endregion

        /// <summary>
        /// Called when the shortcut bar has been resized
        /// Set all of the program size so that they are equal
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Every shortcut gets the same width, so five fit on a row whatever the bar's width.
            int width = AllowedShortcutWidth;

            // The loop casts every child to ProgramShortcut, so the flow layout must hold only
            // shortcuts.
            foreach (ProgramShortcut control in flowLayout.Controls)
            {
                control.Width = width;
            }
        }

        /// <summary>
        /// Allowed shortcut width
        /// </summary>
        private int AllowedShortcutWidth
        {
            // One fifth of the bar minus 10 pixels of slack for each shortcut. For example, a
            // width of 417 gives 417 / 5 - 10 = 73. This divisor matches
            // DefaultNumberOfItemsPerRow.
            get { return (Width / 5) - 10;  }
        }

        /// <summary>
        /// Add a program control to the shortcut bar
        /// </summary>
        private void AddControl(IProgram program)
        {
            Logger.Log(System.Diagnostics.TraceLevel.Verbose, "Adding program to shortcut bar: {0}", program);
            // New shortcuts take the current allowed width, so they line up with those already
            // sized in OnResize. A height of 24 fits inside a 34 pixel row.
            var control = new ProgramShortcut(program) { Size = new System.Drawing.Size(AllowedShortcutWidth, 24) };
            control.StartProgram += OnStartProgram;
            flowLayout.Controls.Add(control);
            // The height is recalculated on every add, so the bar grows as shortcuts arrive, not
            // only after a full update.
            CalculateNumberOfRows();
        }

        /// <summary>
        /// Calculate the number of rows based on the number of shortcuts
        /// </summary>
        private void CalculateNumberOfRows()
        {
            // Note: Using a flow layout means that there will be issues laying out the controls if we
            // set the number of items (and subsequently size of the shortcutsBar) in OnLayout method.
            // The flow layout does not know the shape of the control at that stage, so recalculates the placements
            // This leads to icons being rendered overlapping.
            int visibleShortcuts = 0;

            foreach (ProgramShortcut control in flowLayout.Controls)
            {
                if (control.Program.IsShortcutVisible)
                {
                    visibleShortcuts++;
                }
            }

            // Ceiling division gives one row per five visible shortcuts or part of five. For
            // example, 7 gives 1 + 1 = 2 rows and 5 gives exactly 1.
            int rows = visibleShortcuts / DefaultNumberOfItemsPerRow;
            if (visibleShortcuts % DefaultNumberOfItemsPerRow != 0)
            {
                rows++;
            }
            // Rows are capped at DefaultNumberOfRows. With 12 visible shortcuts the bar stays 2
            // rows high, and the flow layout places the extra shortcuts beyond the visible height.
            rows = rows > DefaultNumberOfRows ? DefaultNumberOfRows : rows;
            SetHeight(rows);
        }

        /// <summary>
        /// Set the height of the shortcut bar
        /// </summary>
        /// <param name="rows">Number of rows</param>
        private void SetHeight(int rows)
        {
            // Each row is 34 pixels high, matching the initial control height. No visible
            // shortcuts gives 0 rows and a height of 0, which collapses the bar.
            this.Height = 34 * rows;
        }

        /// <summary>
        /// Called when the program has started - send event out to any subscribers
        /// </summary>
        /// <param name="sender">The program shortcut that has started</param>
        /// <param name="e">Event arguments holding the program</param>
        private void OnStartProgram(object sender, GenericEventArgs<IProgram> e)
        {
            // The check skips raising the event when there are no subscribers.
            if (this.StartProgram != null)
            {
                this.StartProgram(e.Value);
            }
        }

        public event Action<IProgram> StartProgram;

        #region IView members

        bool IView.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        bool IView.Enabled
        {
            set { Enabled = value; }
            get { return Enabled; }
        }


        public UserControl UserControl
        {
            get { return this; }
        }
        #endregion

    }
}
