/*
 * Shows a grid of numbered toggle buttons, one per day from 1 to Days, placed DaysPerRow to a row,
 * and keeps the button of the selected day checked. Changing Days or DaysPerRow rebuilds the whole
 * grid through UpdateGrid, disposing the old buttons. Checking a button, by a click or through
 * SelectedValue, runs its CheckedChanged handler. That handler unchecks the previous button,
 * stores the new day, passes it as an Option<int> to CommandFactory and then raises ToolFinished.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "generated code")]
    public partial class DaySelectionControl : UserControl, ICustomTool, IKeyObject, IStateOptionTool
    {
        #region Private Fields

        private int days;
        private int daysPerRow;

        #endregion

        #region Private Members

        /// <summary>
        /// Maps day numbers 1..days to their buttons; UpdateGrid replaces it with a new dictionary
        /// on every rebuild.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, StateButton> stateButtonControlsDictionary;
        /// <summary>
        /// 1-based selected day; UpdateGrid uses it to decide which button starts checked.
        /// </summary>
        private int selectedValue;
        private readonly IDisplayResolution displayResolutionProvider;

        public event Action ToolFinished;

        #endregion

        #region Construction and Finalization

        /// <summary>
        /// InitializeComponent must run before UpdateGrid, which fills tableLayoutPanel; the fields
        /// are set first so the initial grid has 31 buttons in rows of eight with day 1 checked.
        /// </summary>
        public DaySelectionControl(string key, IDisplayResolution displayResolutionProvider)
        {
            this.displayResolutionProvider = displayResolutionProvider;
            InitializeComponent();

            days = 31;
            daysPerRow = 8;
            selectedValue = 1;

            Key = key;
            UpdateGrid();
        }

        #endregion

        #region Public Properties and Indexers

        [Category("Data")]
        [DefaultValue(31)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Browsable(true)]
        public int Days
        {
            get { return days; }
            set
            {
                // The selection is clamped before the equality check. For example, with day 31
                // selected, setting Days to 28 moves the selection to 28, and the rebuilt grid
                // checks button 28.
                if (selectedValue > value)
                {
                    selectedValue = value;
                }

                if (days == value)
                {
                    return;
                }

                days = value;

                UpdateGrid();
            }
        }

        [RefreshProperties(RefreshProperties.Repaint)]
        [DefaultValue(7)]
        [Browsable(true)]
        [Category("Data")]
        public int DaysPerRow
        {
            get { return daysPerRow; }
            set
            {
                // Zero is replaced with 8 because UpdateGrid divides by daysPerRow and uses it as
                // a modulus.
                if (value == 0)
                {
                    value = 8;
                }

                if (daysPerRow == value)
                {
                    return;
                }

                daysPerRow = value;

                UpdateGrid();
            }
        }

        [Category("Data")]
        [DefaultValue(1)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Browsable(true)]
        public int SelectedValue
        {
            get { return selectedValue; }
            set
            {
                if (value < 1 || value > days)
                {
                    throw new ArgumentOutOfRangeException(string.Format("Argument is out of range, must be 1 < value <= {0}", Days.ToString()));
                }

                if (selectedValue == value)
                {
                    return;
                }

                if (stateButtonControlsDictionary == null)
                {
                    return;
                }

                // The new value is not stored here. Checking its button fires that button's
                // CheckedChanged handler, which calls SetSelectedValue to store it, run the
                // command and raise ToolFinished.
                StateButton result;
                if (stateButtonControlsDictionary.TryGetValue(value, out result))
                {
                    result.Checked = true;
                }
            }
        }

        public IOption SelectedOption
        {
            // A new Option<int> wrapping the current day is created on every read.
            get { return new Option<int>(selectedValue, true); }

            set
            {
                // Only an Option<int> is accepted; any other IOption, or null, throws
                // ArgumentException.
                var option = value as Option<int>;
                if (option == null)
                {
                    throw new ArgumentException("Argument must be of type Option<int>", nameof(value));
                }

                SelectedValue = option.TypedValue;
            }
        }

        public string Key { get; set; }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The command runs only if CommandFactory reports it can be performed for this control.
        /// </summary>
        protected void Execute(params object[] parameter)
        {
            if (CommandFactory.CanPerformCommand(this))
            {
                CommandFactory.PerformCommand(this, parameter);
            }
        }

        #endregion

        #region Private Methods

        private void UpdateGrid()
        {
            SuspendLayout();

            tableLayoutPanel.RowStyles.Clear();
            tableLayoutPanel.ColumnStyles.Clear();

            // Old buttons are removed from the panel and disposed before the dictionary is
            // replaced, so a rebuild does not leave them behind.
            if (stateButtonControlsDictionary != null)
            {
                foreach (var oldButton in stateButtonControlsDictionary.Values)
                {
                    tableLayoutPanel.Controls.Remove(oldButton);
                    oldButton.Dispose();
                }
            }

            stateButtonControlsDictionary = new System.Collections.Generic.Dictionary<int, StateButton>(days);

            for (int column = 0; column < daysPerRow; column++)
            {
                // Columns share the width evenly; with 8 per row each gets 12.5 percent.
                tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, (100.0f / daysPerRow)));
            }

            tableLayoutPanel.ColumnCount = daysPerRow;
            int rowIndex = 0;
            int columnIndex = 0;

            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            // rowIndex starts at 0, but the first day adds a row style and raises it to 1, so
            // buttons go from row 1 on. With 31 days and 8 per row, days 1-8, 9-16, 17-24 and
            // 25-31 land in rows 1 to 4.
            for (int day = 0; day < days; day++)
            {
                if (day%daysPerRow == 0)
                {
                    tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                    tableLayoutPanel.RowCount = rowIndex + 1;
                    rowIndex++;
                    columnIndex = 0;
                }

                var stateButton = new StateButton(displayResolutionProvider)
                {
                    Text = (day + 1).ToString(),
                    Checked = day + 1 == selectedValue
                };

                // The day number and the button are both declared inside the loop, so each handler
                // captures its own pair.
                var currentDay = day + 1;
                stateButton.CheckedChanged += (sender, e) =>
                {
                    // Unchecking also raises CheckedChanged; only the change to checked alters the
                    // selection.
                    if (!stateButton.Checked)
                    {
                        return;
                    }

                    SetSelectedValue(currentDay);
                };

                tableLayoutPanel.Controls.Add(stateButton, columnIndex++, rowIndex);

                stateButtonControlsDictionary.Add(day + 1, stateButton);
            }

            // Direction follows the current culture, so the grid is mirrored for right-to-left
            // cultures.
            RightToLeft = CultureInfo.CurrentCulture.TextInfo.IsRightToLeft ? RightToLeft.Yes : RightToLeft.No;

            ResumeLayout(true);
        }

        private void SetSelectedValue(int newSelectedValue)
        {
            // The old button is looked up with selectedValue before it is overwritten, so this
            // line must come first; its own handler returns early because it is now unchecked.
            stateButtonControlsDictionary[selectedValue].Checked = false;

            selectedValue = newSelectedValue;

            var value = SelectedOption;

            // The command receives the new day before ToolFinished subscribers are notified.
            Execute(value);
            InvokeToolFinished();
        }

        private void InvokeToolFinished()
        {
            // Copying the delegate to a local means a subscriber removed between the null check
            // and the call cannot leave it null.
            var toolFinished = ToolFinished;
            if (toolFinished != null)
            {
                toolFinished();
            }
        }

        #endregion
    }
}
