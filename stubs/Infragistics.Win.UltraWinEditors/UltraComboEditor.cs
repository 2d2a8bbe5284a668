// Stand-in for Infragistics' Infragistics.Win.UltraWinEditors.UltraComboEditor, written from the callers: a
// combo box of value list items (a data value with its display text) that may also take typed text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    public class ValueListItem
    {
        public ValueListItem(object dataValue, string displayText)
        {
            DataValue = dataValue;
            DisplayText = displayText;
        }

        public object DataValue { get; set; }
        public string DisplayText { get; set; }

        public override string ToString() { return DisplayText ?? (DataValue == null ? string.Empty : DataValue.ToString()); }
    }

    public class ValueListItemsCollection : IEnumerable<ValueListItem>
    {
        private readonly ComboBox.ObjectCollection items;

        internal ValueListItemsCollection(ComboBox.ObjectCollection items) { this.items = items; }

        public int Count { get { return items.Count; } }
        public ValueListItem this[int index] { get { return (ValueListItem)items[index]; } }

        public ValueListItem Add(object dataValue, string displayText)
        {
            var item = new ValueListItem(dataValue, displayText);
            items.Add(item);
            return item;
        }

        public void Clear() { items.Clear(); }

        public IEnumerator<ValueListItem> GetEnumerator()
        {
            foreach (ValueListItem item in items) yield return item;
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class UltraComboEditor : Control
    {
        private readonly ComboBox comboBox;
        private DropDownStyle dropDownStyle;

        public UltraComboEditor()
        {
            comboBox = new ComboBox { Dock = DockStyle.Fill };
            comboBox.SelectedIndexChanged += (s, e) => OnSelectionChanged(EventArgs.Empty);
            comboBox.KeyPress += (s, e) => OnKeyPress(e);
            comboBox.Validating += (s, e) => OnBeforeExitEditMode(EventArgs.Empty);
            Controls.Add(comboBox);
            Size = new System.Drawing.Size(100, comboBox.PreferredHeight);
            Items = new ValueListItemsCollection(comboBox.Items);
            DropDownStyle = DropDownStyle.Default;
        }

        public ValueListItemsCollection Items { get; private set; }

        /// <summary>Default and DropDown let text be typed; DropDownList only picks an item.</summary>
        public DropDownStyle DropDownStyle
        {
            get { return dropDownStyle; }
            set
            {
                dropDownStyle = value;
                comboBox.DropDownStyle = value == DropDownStyle.DropDownList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
            }
        }

        public ValueListItem SelectedItem
        {
            get { return comboBox.SelectedItem as ValueListItem; }
            set { comboBox.SelectedItem = value; }
        }

        public int SelectedIndex
        {
            get { return comboBox.SelectedIndex; }
            set { comboBox.SelectedIndex = value; }
        }

        /// <summary>
        /// The selected item's data value, else the typed text. Setting selects the item whose data value equals
        /// the value, else shows the value as text.
        /// </summary>
        public object Value
        {
            get
            {
                var item = SelectedItem;
                if (item != null && item.ToString() == comboBox.Text) return item.DataValue;
                return comboBox.Text;
            }
            set
            {
                foreach (ValueListItem item in comboBox.Items)
                {
                    if (Equals(item.DataValue, value)) { comboBox.SelectedItem = item; return; }
                }
                comboBox.SelectedIndex = -1;
                comboBox.Text = value == null ? string.Empty : value.ToString();
            }
        }

        public override string Text
        {
            get { return comboBox.Text; }
            set { comboBox.Text = value; }
        }

        public event EventHandler SelectionChanged;
        /// <summary>
        /// Raised with plain EventArgs from the inner ComboBox's Validating, so a handler cannot
        /// cancel leaving the editor here. Infragistics' event passes BeforeExitEditModeEventArgs,
        /// which can cancel.
        /// </summary>
        public event EventHandler BeforeExitEditMode;

        protected virtual void OnSelectionChanged(EventArgs e)
        {
            var handler = SelectionChanged;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnBeforeExitEditMode(EventArgs e)
        {
            var handler = BeforeExitEditMode;
            if (handler != null) handler(this, e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            comboBox.Enabled = Enabled;
            base.OnEnabledChanged(e);
        }

        public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize)
        {
            return new System.Drawing.Size(Width, comboBox.PreferredHeight);
        }
    }
}
