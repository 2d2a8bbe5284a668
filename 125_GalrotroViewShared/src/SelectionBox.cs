/*
 * Wraps a header label above a drop-down-only combo box in a flow panel and forwards selection
 * changes as SelectionChanged. Add, AddList and Clear detach the internal handler while they
 * change the list, so filling or emptying it raises no event. The handler raises SelectionChanged
 * only when the selected item's text differs from the last text it recorded, and passes the
 * selected item as the sender. Clear resets that record, so reselecting the same text after a
 * clear raises the event again.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    public class SelectionBox : FlowLayoutPanel
    {
        /// <summary>
        /// Text of the last item reported through SelectionChanged; empty before any report and
        /// after Clear.
        /// </summary>
        string selectedItem;

        ComboBox selectionList;
        Label selectionListHeader;

        public void AddList(ArrayList list)
        {
            if (selectionList == null)
                return;

            selectionList.SelectedIndexChanged -= SelectedIndexChanged;
            foreach (object item in list)
            {
                selectionList.Items.Add(item);
            }
            selectionList.SelectedIndexChanged += SelectedIndexChanged;
        }

        public void Add(object item)
        {
            if (selectionList == null)
                return;

            selectionList.SelectedIndexChanged -= SelectedIndexChanged;
            selectionList.Items.Add(item);
            selectionList.SelectedIndexChanged += SelectedIndexChanged;
        }

        public event EventHandler SelectionChanged;

        public string Label
        {
            get
            {
                if (selectionListHeader != null)
                    return selectionListHeader.Text;
                return string.Empty;
            }
            set
            {
                if (selectionListHeader == null)
                    return;
                selectionListHeader.Text = value;
            }
        }

        public string Text
        {
            get
            {
                // Returns an empty string when nothing is selected; otherwise returns the selected
                // item's ToString.
                if (selectionList.SelectedItem == null)
                    return string.Empty;
                return selectionList.SelectedItem.ToString();
            }
            set
            {
                if (selectionList == null)
                    return;
                // A selection made here passes through SelectedIndexChanged, so it can raise
                // SelectionChanged just like a user pick.
                selectionList.SelectedItem = value;
            }
        }

        public void Clear()
        {
            selectionList.SelectedIndexChanged -= SelectedIndexChanged;
            selectionList.Items.Clear();
            selectedItem = string.Empty;
            selectionList.SelectedIndexChanged += SelectedIndexChanged;
        }

        public SelectionBox()
        {
            InitializeComponent();
            selectedItem = string.Empty;
        }

        /// <summary>
        /// The header is added first with a flow break, so it sits above the combo box in the flow
        /// panel.
        /// </summary>
        void InitializeComponent()
        {
            selectionList = new ComboBox();
            selectionListHeader = new Label();
            SuspendLayout();

            // selectionList
            selectionList.DropDownStyle = ComboBoxStyle.DropDownList;
            selectionList.AutoSize = true;
            selectionList.Dock = DockStyle.Top;
            selectionList.FormattingEnabled = true;
            selectionList.Name = "selectionList";
            selectionList.MaximumSize = new Size(450, 24);
			selectionList.Size = new Size(400, 24);
            selectionList.TabIndex = 0;
            selectionList.SelectedIndexChanged += SelectedIndexChanged;

            // selectionListHeader
            selectionListHeader.AutoSize = true;
            selectionListHeader.Dock = DockStyle.Bottom;
            selectionListHeader.Name = "selectionListHeader";
            selectionListHeader.MaximumSize = new Size(450, 17);
            selectionListHeader.TabIndex = 1;
            selectionListHeader.TextAlign = ContentAlignment.MiddleLeft;

            // SelectionBox
            //
            Font = Appearance.Fonts.Small;
            Anchor = AnchorStyles.Left;
            Dock = DockStyle.Fill;
            AutoSize = true;
            Controls.Add(selectionListHeader);
			SetFlowBreak(selectionListHeader, true);

            this.Controls.Add(this.selectionList);
            
			Name = "SelectionBox";
            ResumeLayout(false);
            PerformLayout();
        }

        public bool SetFocus()
        {
            return selectionList.Focus();
        }

        void SelectedIndexChanged(object sender, EventArgs e)
        {
            var handler = SelectionChanged;
            // With no subscribers nothing is recorded, so the first pick after subscribing is
            // reported even if it matches an earlier selection.
            if (handler == null || selectionList.SelectedItem == null)
                return;

            if (selectedItem == selectionList.SelectedItem.ToString())
                return;

            selectedItem = selectionList.SelectedItem.ToString();

            // The sender is the selected item, not this control.
            handler(selectionList.SelectedItem, new EventArgs());
        }
    }
}
