/*
 * A panel that stacks ListItem children vertically, with an optional title label, and manages
 * single selection among them. The items list mirrors the ListItem children in the order they were
 * added, and OnControlAdded and OnControlRemoved keep it in step. Vertical position follows
 * Controls order, and Reorder moves an item in both lists. Selection flows from an item's left
 * click through ItemClicked, the cancellable BeforeSelectedItemChanged event and
 * SetSelectedControl, then SelectedItemChanged. After an add, remove or text change, indicator
 * numbers are refreshed and Height is reset through the overridable OnHeightAdjustmentRequest.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.View.Shared
{
	public class ListGroupContainer<TItem> : Panel
	{
		#region Class fields
		/// <summary>
		/// Gap in pixels added above each stacked control.
		/// </summary>
		private const int VerticalPadding = 5;
		private Label labelTitle;
		/// <summary>
		/// Only the ListItem children, in add order; the title label is never in it.
		/// </summary>
		private readonly List<ListItem<TItem>> items;
		private bool automaticIndicator;
		/// <summary>
		/// Added to each ordered item's Controls index to form its Indicator text;
		/// InitializeComponent sets it to 1.
		/// </summary>
		private int indicationOffset;
		#endregion

		#region Initialization methods
		/// <summary>
		/// Runs from the constructor after items exists and before Text is set, so the label exists
		/// when OnTextChanged runs.
		/// </summary>
		protected virtual void InitializeComponent()
		{
            labelTitle = new AntiAliasedLabel()
                             {
                                 AutoSize = true, 
                                BackColor=Appearance.ControlBackColor,
                                ForeColor=Appearance.ForeColor
                             };

		    TitleFont = Appearance.Fonts.NormalBold;

			labelTitle.Click += (sender, e) => OnClick(e);
			labelTitle.Text = Text;
			BackColor = Appearance.BackColor;

		    indicationOffset = 1;
		}
		#endregion

		#region Properties

		public ListItem<TItem> this[int index]
		{
			get
			{
				// Returns null instead of throwing when index is past the end.
				if(items.Count > index)
				{
					return items[index];
				}
				return null;
			}
		}

		public IEnumerable<TItem> Items
		{
			get
			{
				foreach (var item in items)
				{
					yield return item.Item;
				}
			}
		}

		/// <summary>
		/// Gets the selected item by default.
		/// </summary>
		public TItem SelectedItem { get; protected set; }

		public bool HasMoreThanOneItem
		{
			get { return items.Count > 1; }
		}
		#endregion

		#region Public methods

        /// <summary>
        /// Up moves the item one place earlier, any other direction one place later. Example: an
        /// item at Controls index 3 moving Up goes to 2, but only if index 2 holds a ListItem, so
        /// an item never passes the title label.
        /// </summary>
        public void Reorder(PriorizationDirection direction, TItem item)
		{
			var listItem = ControlOf(item);

			int indexOf = Controls.IndexOf(listItem);

            var finalIndex = direction == PriorizationDirection.Up ? indexOf - 1 : indexOf + 1;

			if((finalIndex >= 0) && (finalIndex <= Controls.Count - 1) && (Controls[finalIndex] is ListItem<TItem>))
			{
				Controls.SetChildIndex(listItem, finalIndex);
				PositionControls();
			}

			AdjustIndicators();

			// The items list is swapped separately because its indices differ from the Controls
			// indices whenever the title label is present.
			indexOf = items.IndexOf(listItem);

			if(indexOf == -1)
			{
				return;
			}

			finalIndex = direction == PriorizationDirection.Up ? indexOf - 1 : indexOf + 1;
			if((finalIndex >= 0) && (finalIndex <= items.Count - 1))
			{
				items[indexOf] = items[finalIndex];
				items[finalIndex] = listItem;
			}                    
		}

		public virtual void Clear()
		{
			// Each Controls.Remove fires OnControlRemoved, which deletes items[0], so the list
			// shrinks until the loop ends.
			while(items.Count > 0)
			{
				Controls.Remove(items[0]);
			}
			SelectedItem = default(TItem);
		}

		public ListItem<TItem> ControlOf(TItem item)
		{
			foreach (var control in items)
			{
				// First match by Equals wins; null when nothing matches.
				if (control.Item.Equals(item))
				{
					return control;
				}
			}
			return null;
		}

		public int Count
		{
			get
			{
				return items.Count;
			}
		}
		
		public int ListGroupContainerHeight
		{
			get
			{
				// Counts all controls, visible or not, with padding above each and once more at
				// the top; two 20-pixel controls give 5 + 25 + 25 = 55.
				int totalHeight = VerticalPadding;
				foreach (Control item in Controls)
				{
					totalHeight += item.Height + VerticalPadding;
				}
				return totalHeight;
			}
		}
		#endregion

		#region Public Methods

		public void ResetItems()
		{
			foreach (ListItem<TItem> item in items)
			{
				item.ResetItem();
				item.Visible = false;
			}
		}

		public int GetIndexOfItem(TItem item)
		{
			int indexOfItem = 0;
			foreach (ListItem<TItem> listItem in items)
			{
				if (listItem.Item.Equals(item))
					return indexOfItem;
				indexOfItem++;
			}
			return -1;
		}

		#endregion

		#region Child item manipulation methods
		
		public IEnumerable<ListItem<TItem>> ItemControls
		{
			get
			{
				foreach (var item in items)
				{
					yield return item;
				}
			}
		}	

		protected virtual void UpdateContainer()
		{
		    AdjustIndicators();
			PositionControls();
		}

		/// <summary>
		/// Hidden controls take no space. Example: two visible 20-pixel controls get Top 5 and 30
		/// and the result is 50, with no padding below the last.
		/// </summary>
		protected virtual int PositionControls()
		{
			var yPosition = 0;
			foreach(Control control in Controls)
			{
				if(!control.Visible)
				{
					continue;
				}
				yPosition += VerticalPadding;
				control.Top = yPosition;
				yPosition += control.Height;
			}
			// Height follows the stacked total unless the request is cancelled.
			OnHeightAdjustmentRequest(new HeightAdjustmentRequestEventArgs(yPosition, Height));
			return yPosition;
		}

        public bool AutomaticIndicator
        {
            get { return automaticIndicator; }
            set { OnAutomaticIndicatorChanged(value); }
        }
        public int IndicationOffset
        {
            get { return indicationOffset; }
            set { OnIndicationOffsetChanged(value); }
        }

        public Font TitleFont
        {
            get { return labelTitle.Font; }
            set { labelTitle.Font = value; }
        }

        #endregion

        #region Event handling methods

        private void OnIndicationOffsetChanged(int value)
        {
            indicationOffset = value;
            AdjustIndicators();
        }

        private void OnAutomaticIndicatorChanged(bool value)
        {
            automaticIndicator = value;
            AdjustIndicators();
        }

        protected virtual void AdjustIndicators()
	    {
	        // Indicators are written only when AutomaticIndicator is on.
	        if(!AutomaticIndicator)
	        {
	            return;
            }
            foreach (ListItem<TItem> item in items)
            {
                var orderedItem = item as IOrderedListItem;
                if (orderedItem != null)
                {
                    // The index counts the title label when it is a child: with offset 1, an item
                    // at Controls index 1 shows "2".
                    int currentPos = Controls.IndexOf(item);
                    orderedItem.Indicator = (currentPos + indicationOffset).ToString();
                }
            }
	    }
	    
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			UpdateContainer();
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if (!string.IsNullOrEmpty(Text))
			{
				labelTitle.Text = Text;
				labelTitle.Visible = true;
				// The label is added once and removed when Text becomes empty; Controls.Add
				// appends it, so a label added after the items stacks below them.
				if (!Controls.Contains(labelTitle))
				{
					Controls.Add(labelTitle);
				}
			}
			else
			{
				labelTitle.Visible = false;
				if (Controls.Contains(labelTitle))
				{
					Controls.Remove(labelTitle);
				}
			}
		    PositionControls();
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			var item = e.Control as ListItem<TItem>;
			if (item != null)
			{
				// Items learn their group here, and their clicks and, for ordered items, check
				// changes are routed to this container.
				item.Group = this;
				item.LeftMouseButtonClick += ItemClicked;
			    var orderedItem = item as IOrderedListItem;
			    if (orderedItem != null)
			    {
                    orderedItem.CheckedChanged += ItemCheckedChanged;
			    }
				items.Add(item);
			}
			UpdateContainer();
		}

		protected override void OnControlRemoved(ControlEventArgs e)
		{
			base.OnControlRemoved(e);
			var item = e.Control as ListItem<TItem>;
			if(item != null)
			{
				item.Group = null;
				// The removed item is deselected; SelectedItem is not changed here.
				if (item.Selected)
				{
					item.Selected = false;
				}
				item.LeftMouseButtonClick -= ItemClicked;
                var orderedItem = item as IOrderedListItem;
                if (orderedItem != null)
                {
                    orderedItem.CheckedChanged -= ItemCheckedChanged;
                }
				items.Remove(item);
			}
			UpdateContainer();
		}
		protected virtual void ItemClicked(object sender, EventArgs e)
		{
			var tmpControl = (ListItem<TItem>) sender;
			// Clicks on non-selectable or already selected items raise no events.
			if(!tmpControl.IsSelectable)
			{
				return;
			}
			if(tmpControl.Selected)
			{
				return;
			}
			// A BeforeSelectedItemChanged handler can set Cancel to veto the change.
			var ce = new CancelEventArgs(false);
			OnBeforeSelectedItemChanged(ce);
			if (!ce.Cancel)
			{
				OnSelectedItemChanged(tmpControl);
			}
		}

		protected virtual void SetSelectedControl(ListItem<TItem> control)
		{
			if((control != null) && !control.IsSelectable)
			{
				return;
			}
			// Only the first selected item is cleared, so at most one item is expected to be
			// selected.
			foreach (var item in items)
			{
				if(item.Selected)
				{
					item.Selected = false;
					break;
				}
			}
			// null clears the selection and resets SelectedItem to its default.
			if (control != null)
			{
				control.Selected = true;
				SelectedItem = control.Item;
			}
			else
			{
				SelectedItem = default(TItem);
			}
		}
		#endregion

		public void ResetSelection()
		{
			OnSelectedItemChanged(null);
		}

		private void ItemCheckedChanged(object sender, EventArgs e)
		{
            // The sender must be an OrderedListItem<TItem>; other IOrderedListItem types fail this
            // cast.
            var item = (OrderedListItem<TItem>)sender;
            OnCheckedChanged(item.Item, item.Checked);
		}

		#region Events

		public event Action<TItem> SelectedItemChangeSettings;

		public event EventHandler SelectedItemChanged;

		public event CancelEventHandler BeforeSelectedItemChanged;

        public event EventHandler<CheckedStateChangedEventArgs<TItem>> CheckedChanged;

		#endregion

		#region Virtual event related methods

        protected virtual void OnCheckedChanged(TItem item, bool check)
        {
            var tmp = CheckedChanged;
            if (tmp != null)
            {
                tmp(this, new CheckedStateChangedEventArgs<TItem>(item, check));
            }
        }

		protected virtual void OnBeforeSelectedItemChanged(CancelEventArgs ce)
		{
			var tmp = BeforeSelectedItemChanged;
			if (tmp != null)
			{
				tmp(this, ce);
			}
		}

		protected virtual void OnSelectedItemChanged(ListItem<TItem> control)
		{
			SetSelectedControl(control);

			var tmp = SelectedItemChanged;
			if(tmp != null)
			{
				tmp(this, EventArgs.Empty);
			}
		}

		protected virtual void OnSelectedItemChangeSettings(TItem item)
		{
			var tmp = SelectedItemChangeSettings;
			if(tmp != null)
			{
				tmp(item);
			}
		}

		protected virtual void OnHeightAdjustmentRequest(HeightAdjustmentRequestEventArgs hae)
		{
			if(!hae.Cancel)
			{
				Height = hae.RequestedHeight;
			}
		}
		#endregion

		#region Constructors
		public ListGroupContainer() 
			: this(null)
		{}

		public ListGroupContainer(string title)
		{
			// items must exist before InitializeComponent and before setting Text, which can lead
			// to OnTextChanged and PositionControls.
			items = new List<ListItem<TItem>>();
			InitializeComponent();
			Text = title;
		}
		#endregion
	}
}
