/*
 * Builds one auto-sized CheckBox per option, tagged with its IOption. On every user click it
 * copies the check state into that option and passes the option to Execute. Changes made through
 * ApplyOptionChange or ResetOptionFor go through SaveCheckChange, which sets the box without
 * reaching ItemChecked. In single-check mode, checking one box silently unchecks the box held in
 * checkedBox.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// A check box listbox
    /// </summary>
    public sealed class CheckBoxListTool : OptionListTool
    {
        /// <summary>
        /// This is false unless the three-argument constructor sets it, and only when it is true
        /// does ItemChecked keep a single box checked.
        /// </summary>
        private readonly bool singleCheck = false;

        public CheckBoxListTool(string key, IEnumerable<IOption> options)
            : base(key, options)
        {
        }

        public CheckBoxListTool(string key, IEnumerable<IOption> options, bool singleCheck)
            : this(key, options)
        {
            this.singleCheck = singleCheck;
        }

        protected override Control CreateEditor(string displayName, IOption option, bool selected)
        {
            var checkBox = new CheckBox();
            checkBox.AutoSize = true;
            checkBox.Text = displayName;
            checkBox.Tag = option;
            checkBox.Checked = selected;
            // This runs for every selected option, so when several options start selected, the
            // last box created is the one held.
            if (selected)
            {
                checkedBox = checkBox;
            }
            checkBox.CheckedChanged += ItemChecked;
            return checkBox;
        }
        protected override void ApplyOptionChange(Control editor, IOption option)
        {
            var checkBox = ((CheckBox)editor);
            SaveCheckChange(checkBox, option.Selected);
        }

        protected override void ResetOptionFor(Control editor)
        {
            var checkBox = ((CheckBox)editor);
            SaveCheckChange(checkBox, false);
        }


        /// <summary>
        /// In single-check mode, this holds the box last checked, or null. CreateEditor
        /// and ItemChecked update it.
        /// </summary>
        CheckBox checkedBox;
        /// <summary>
        /// saves the check change
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="selected"></param>
        private void SaveCheckChange(CheckBox editor, bool selected)
        {
            // Unhooking the handler first keeps this programmatic change from reaching
            // ItemChecked, so no option is rewritten and Execute is not called.
            editor.CheckedChanged -= ItemChecked;

            editor.Checked = selected;

            editor.CheckedChanged += ItemChecked;
        }
        

        private void ItemChecked(object sender, EventArgs e)
        {
            var check = ((CheckBox)sender);

            if (singleCheck)
            {
                if (check.Checked)
                {
                    // The previous box is unchecked silently, so the Selected flag of its own
                    // option is not changed here.
                    if (checkedBox != null)
                    {
                        SaveCheckChange(checkedBox, false);
                        checkedBox = null;
                    }

                    checkedBox = check;
                }
                else
                {
                    checkedBox = null;
                }
            }
            var checkItem = ((IOption)check.Tag);
            checkItem.Selected = check.Checked;

            Execute(checkItem); //raise event which will be handled by controller.....
        }
    }
}
