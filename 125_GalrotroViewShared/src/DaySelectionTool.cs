/*
 * Shows toggle buttons numbered 1 to Days, DaysPerRow to a row, and reports the chosen day.
 * Changing Days or DaysPerRow rebuilds the whole grid through UpdateGrid, which disposes the old
 * buttons and wires a CheckedChanged handler to each new one. Every selection, whether clicked or
 * set through SelectedValue or SelectedOption, ends in such a handler calling SetSelectedValue.
 * That method unchecks the previous button, stores the day, sends it as an Option<int> to the
 * command factory and raises ToolFinished.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;

namespace Galrotro.View.Shared
{
    public partial class DaySelectionTool : UserControl, ICustomTool, IKeyObject, IStateOptionTool
    {
        /// <summary>
        /// Day count and column count; the constructor starts them at 31 and 8.
        /// </summary>
        private int days;
        private int daysPerRow;

        /// <summary>
        /// Maps each 1-based day number to its button; replaced by each UpdateGrid and used by
        /// SetSelectedValue to find the previously checked button.
        /// </summary>
        private System.Collections.Generic.Dictionary<int, StateButton> stateButtonControlsDictionary;

        /// <summary>
        /// The 1-based selected day; changed only by SetSelectedValue and by the Days setter
        /// lowering it.
        /// </summary>
        private int selectedValue;

        /// <summary>
        /// ToolFinished event
        /// </summary>
        public event EventHandler ToolFinished;

        /// <summary>
        /// Public Constructor.
        /// </summary>
        /// <param name="key">The key to be used for data binding.</param>
        public DaySelectionTool(string key)
            : base()
        {
            InitializeComponent();

            days = 31;
            daysPerRow = 8;
            selectedValue = 1;
            Key = key;

            // Buttons get Checked from selectedValue before their handlers are attached, so
            // building the grid runs no command and raises no ToolFinished.
            UpdateGrid();
        }

        /// <summary>
        /// Gets and Sets the number of days.
        /// </summary>
        [
        Category("Data"),
        DefaultValue(31),
        RefreshProperties(RefreshProperties.Repaint),
        Browsable(true),
        ]
        public int Days
        {
            get { return days; }
            set
            {
                // Lowered before the equality check, so shrinking Days from 31 to 28 with day 31
                // selected leaves 28 selected, and the rebuilt grid checks button 28 without
                // firing a command.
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

        /// <summary>
        /// Gets and Sets the number of days per row.
        /// </summary>
        [
        Category("Data"),
        DefaultValue(7),
        RefreshProperties(RefreshProperties.Repaint),
        Browsable(true),
        ]
        public int DaysPerRow
        {
            get { return daysPerRow; }
            set
            {
                // Zero falls back to 8, which keeps UpdateGrid from dividing by zero or taking
                // index % 0.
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

        /// <summary>
        /// Gets and Sets the selected Value.
        /// </summary>
        [
        Category("Data"),
        DefaultValue(1),
        RefreshProperties(RefreshProperties.Repaint),
        Browsable(true),
        ]
        public int SelectedValue
        {
            get { return selectedValue; }
            set
            {
                // Accepts 1 through Days inclusive; with 31 days, 0 and 32 throw.
                if (value < 1 || value > days)
                {
                    throw new ArgumentOutOfRangeException(
                        string.Format("Argument is out of range, must be 1 < value <= {0}",
                                      Days));
                }

                if (selectedValue == value)
                {
                    return;
                }

                // The value is not stored here: checking its button fires that button's handler,
                // which calls SetSelectedValue to store it, uncheck the old button, run the
                // command and raise ToolFinished.
                if (stateButtonControlsDictionary == null)
                {
                    return;
                }

                if (!stateButtonControlsDictionary.ContainsKey(value))
                {
                    return;
                }

                stateButtonControlsDictionary[value].Checked = true;
            }
        }

        #region IStateOptionTool

        /// <summary>
        /// Gets and sets the selected option.
        /// </summary>
        public IOption SelectedOption
        {
            get { return new Option<int>(selectedValue, true); }
            set
            {
                // A null value or any other option type fails the cast and throws.
                var tmpOption = value as Option<int>;

                if (tmpOption == null)
                {
                    throw new ArgumentException("Argument must be of type Option<int>", "value");
                }
                SelectedValue = tmpOption.TypedValue;

            }
        }

        #endregion

        #region IKeyObject
        /// <summary>
        /// Gets and Sets the key property.
        /// </summary>
        public string Key { get; set; }
        #endregion

        #region Private Methods
        /// <summary>
        /// Executes the command according to command factory logic.
        /// </summary>
        /// <param name="parameter">The parameter that will be passed to the command.</param>
        protected void Execute(params object[] parameter)
        {
            // The command runs only when the factory allows it for this tool.
            if (CommandFactory.CanPerformCommand(this))
                CommandFactory.PerformCommand(this, parameter);
        }

        /// <summary>
        /// Fills the grid.
        /// </summary>
        private void UpdateGrid()
        {
            SuspendLayout();

            // Old buttons are removed from the panel and disposed before the dictionary is
            // replaced, so a rebuild leaves no stale buttons behind.
            if (stateButtonControlsDictionary != null)
            {
                foreach (var oldButton in stateButtonControlsDictionary.Values)
                {
                    tableLayoutPanel.Controls.Remove(oldButton);
                    oldButton.Dispose();
                }
            }

            tableLayoutPanel.RowStyles.Clear();
            tableLayoutPanel.ColumnStyles.Clear();

            stateButtonControlsDictionary =
                new System.Collections.Generic.Dictionary<int, StateButton>(days);

            int row;
            for (row = 0; row < daysPerRow; row++)
            {
                // Columns share the width evenly, e.g. 8 per row gives 12.5% each.
                tableLayoutPanel.ColumnStyles.Add(
                    new ColumnStyle(SizeType.Percent, 100F / daysPerRow));
            }
            tableLayoutPanel.ColumnCount = daysPerRow;

            // add row height
            int j = 0;
            int i = 0;
            // One AutoSize row style is added up front, and the loop adds another whenever a new
            // row begins.
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));

            for (int index = 0; index < days; index++)
            {
                // A new row starts every daysPerRow days; with 31 days and 8 per row it starts at
                // indexes 0, 8, 16 and 24, j ends at 4, and buttons go to rows 1 to 4 because j is
                // raised before the button is placed.
                if ((index % daysPerRow) == 0)
                {
                    tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                    tableLayoutPanel.RowCount = j + 1;

                    j++;
                    i = 0;
                }
                var stateButton = new StateButton
                                      {
                                          Text = (index + 1).ToString(),
                                          Checked = (index + 1) == selectedValue
                                      };

                // A per-iteration copy is needed because the for variable index is one variable
                // shared by all closures and would read as days in every handler.
                int currentDay = index + 1;
                stateButton.CheckedChanged += (sender, e) =>
                {
                    // Unchecking is ignored, including the one SetSelectedValue causes on the old
                    // button, so only a newly checked button selects its day.
                    if (!stateButton.Checked)
                        return;

                    SetSelectedValue(currentDay);
                };

                tableLayoutPanel.Controls.Add(stateButton, i++, j);
                stateButtonControlsDictionary.Add(index + 1, stateButton);
            }

            // Button order follows the text direction of the current culture.
            RightToLeft = CultureInfo.CurrentCulture.TextInfo.IsRightToLeft ?
                RightToLeft.Yes :
                RightToLeft.No;

            ResumeLayout(true);
        }

        private void SetSelectedValue(int newSelectedValue)
        {
            // The previous button is unchecked while selectedValue still names it; its handler
            // returns early because it is now unchecked.
            stateButtonControlsDictionary[selectedValue].Checked = false;
            selectedValue = newSelectedValue;

            var option = SelectedOption;

            Execute(option);
            InvokeToolFinished(EventArgs.Empty);
        }

        private void InvokeToolFinished(EventArgs e)
        {
            // Copying to a local avoids a null call if the last handler unsubscribes between the
            // check and the call.
            var handler = ToolFinished;
            if (handler != null) handler(this, e);
        }
        #endregion
    }
}
