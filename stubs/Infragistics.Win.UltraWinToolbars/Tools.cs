// Stand-in for Infragistics' toolbar tools (ToolBase, SharedProps, InstanceProps and the button, state button,
// label and control container tools), written from the callers. A tool registered with the manager is the root
// tool; placing it on a ribbon group adds an instance made by Clone(true), which shares the root's SharedProps,
// so caption, image, enabled, visible and checked state set on either show on every instance. Each instance is
// drawn as a ToolStripItem of its group.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>The small and large appearance of a tool.</summary>
    public class ToolAppearances
    {
        internal ToolAppearances(SharedProps owner)
        {
            Appearance = new Appearance();
            Appearance.PropChanged += (s, e) => owner.Changed();
        }

        public Appearance Appearance { get; private set; }
    }

    /// <summary>The properties every instance of a tool shares.</summary>
    public class SharedProps : SubObjectBase
    {
        internal List<ToolBase> Tools = new List<ToolBase>();
        private List<object> extra = new List<object>();
        private string caption, toolTipText, toolTipTitle, keyTip;
        private bool enabled = true, visible = true;
        private int minWidth;
        private ToolDisplayStyle displayStyle;
        private Control control;
        internal bool Checked;
        internal OptionSet OptionSet;
        internal StateButtonToolbarDisplayStyle ToolbarDisplayStyle;

        internal SharedProps()
        {
            AppearancesSmall = new ToolAppearances(this);
            AppearancesLarge = new ToolAppearances(this);
        }

        public string Caption { get { return caption; } set { caption = value; Changed(); } }
        public bool Enabled { get { return enabled; } set { enabled = value; Changed(); } }
        public bool Visible { get { return visible; } set { visible = value; Changed(); } }
        public string ToolTipText { get { return toolTipText; } set { toolTipText = value; Changed(); } }
        public string ToolTipTitle { get { return toolTipTitle; } set { toolTipTitle = value; Changed(); } }
        public string KeyTip { get { return keyTip; } set { keyTip = value; Changed(); } }
        public int MinWidth { get { return minWidth; } set { minWidth = value; Changed(); } }
        public ToolDisplayStyle DisplayStyle { get { return displayStyle; } set { displayStyle = value; Changed(); } }
        public ToolAppearances AppearancesSmall { get; private set; }
        public ToolAppearances AppearancesLarge { get; private set; }

        internal Control Control
        {
            get { return control; }
            set { control = value; foreach (var tool in Tools.ToArray()) tool.RefreshOwner(); }
        }

        private ToolStripControlHost controlHost;

        /// <summary>The one host of the shared control (a dropped host would dispose the control when finalized).</summary>
        internal ToolStripControlHost GetControlHost()
        {
            if (controlHost == null || controlHost.Control != control)
            {
                if (controlHost != null) GC.SuppressFinalize(controlHost);
                controlHost = new ToolStripControlHost(control) { Margin = Padding.Empty, Padding = Padding.Empty };
            }
            if (controlHost.Owner != null) controlHost.Owner.Items.Remove(controlHost);
            return controlHost;
        }

        internal object GetExtra(int index) { return index < extra.Count ? extra[index] : null; }

        internal void SetExtra(object value, int index)
        {
            while (extra.Count <= index) extra.Add(null);
            extra[index] = value;
        }

        internal void Changed()
        {
            NotifyPropChange();
            foreach (var tool in Tools.ToArray()) tool.UpdateUIItem();
        }

        internal SharedProps Copy()
        {
            var copy = (SharedProps)MemberwiseClone();
            copy.Tools = new List<ToolBase>();
            copy.extra = new List<object>(extra);
            return copy;
        }
    }

    /// <summary>The properties of one instance of a tool (on one group or menu).</summary>
    public class InstanceProps : SubObjectBase
    {
        private readonly ToolBase tool;
        private bool isFirstInGroup;
        private RibbonToolSize preferredSizeOnRibbon, minimumSizeOnRibbon;
        private DefaultableBoolean visible;

        internal InstanceProps(ToolBase tool) { this.tool = tool; }

        public bool IsFirstInGroup { get { return isFirstInGroup; } set { isFirstInGroup = value; tool.RefreshOwner(); } }
        public RibbonToolSize PreferredSizeOnRibbon { get { return preferredSizeOnRibbon; } set { preferredSizeOnRibbon = value; tool.RefreshOwner(); } }
        public RibbonToolSize MinimumSizeOnRibbon { get { return minimumSizeOnRibbon; } set { minimumSizeOnRibbon = value; tool.RefreshOwner(); } }
        public DefaultableBoolean Visible { get { return visible; } set { visible = value; tool.UpdateUIItem(); } }

        internal void CopyFrom(InstanceProps source)
        {
            isFirstInGroup = source.isFirstInGroup;
            preferredSizeOnRibbon = source.preferredSizeOnRibbon;
            minimumSizeOnRibbon = source.minimumSizeOnRibbon;
            visible = source.visible;
        }
    }

    public abstract class ToolBase
    {
        private SharedProps sharedProps;

        protected ToolBase(string key)
        {
            Key = key;
            sharedProps = new SharedProps();
            sharedProps.Tools.Add(this);
        }

        public string Key { get; private set; }
        public SharedProps SharedProps { get { return sharedProps; } }

        /// <summary>Null on the root tool; set on every instance placed on a group, menu or toolbar.</summary>
        public InstanceProps InstanceProps { get; private set; }

        public UltraToolbarsManager ToolbarsManager { get; internal set; }
        public bool IsRootTool { get { return InstanceProps == null; } }

        /// <summary>The control a container tool shows (shared by all instances).</summary>
        public Control Control
        {
            get { return sharedProps.Control; }
            set { sharedProps.Control = value; }
        }

        /// <summary>The collection that holds this instance.</summary>
        internal ToolsCollection OwnerCollection;
        internal ToolStripItem UIItem;

        protected internal abstract ToolBase Clone(bool cloneNewInstance);

        /// <summary>
        /// Takes over the source's settings: a new instance shares the source's shared props, a plain copy
        /// gets its own copy of them. The tool becomes an instance with the source's instance props.
        /// </summary>
        protected internal virtual void InitializeFrom(ToolBase sourceTool, bool cloneNewInstance)
        {
            sharedProps.Tools.Remove(this);
            sharedProps = cloneNewInstance ? sourceTool.sharedProps : sourceTool.sharedProps.Copy();
            sharedProps.Tools.Add(this);
            ToolbarsManager = sourceTool.ToolbarsManager;
            InstanceProps = new InstanceProps(this);
            if (sourceTool.InstanceProps != null) InstanceProps.CopyFrom(sourceTool.InstanceProps);
        }

        protected virtual int ExtraSharedPropsCount { get { return 0; } }

        protected object GetExtraSharedProps(int index) { return sharedProps.GetExtra(index); }

        protected void SetExtraSharedProps(object value, int index) { sharedProps.SetExtra(value, index); }

        /// <summary>Shared props may be changed at any time here; nothing locks them.</summary>
        public void VerifyCanBeModified()
        {
        }

        /// <summary>A click on the tool (on a group, menu or through code).</summary>
        protected virtual void OnToolClick()
        {
            OnToolClick(new ToolClickEventArgs(this));
        }

        /// <summary>Raises the manager's ToolClick.</summary>
        protected virtual void OnToolClick(ToolClickEventArgs e)
        {
            if (ToolbarsManager != null) ToolbarsManager.RaiseToolClick(e);
        }

        /// <summary>The tool stops being the active one (its pop-up closed for a click elsewhere).</summary>
        protected virtual void OnDeactivate()
        {
        }

        internal void RaiseDeactivate() { OnDeactivate(); }

        /// <summary>What a click on the shown item does.</summary>
        internal virtual void PerformClick() { OnToolClick(); }

        /// <summary>Selects the ribbon tab that shows the tool (the groups of a tab show in full, nothing scrolls).</summary>
        public void BringIntoView()
        {
            if (ToolbarsManager != null) ToolbarsManager.Ribbon.ShowTabOf(this);
        }

        internal RibbonToolSize SizeOnRibbon
        {
            get
            {
                if (InstanceProps == null) return RibbonToolSize.Normal;
                var size = InstanceProps.PreferredSizeOnRibbon;
                if (size < InstanceProps.MinimumSizeOnRibbon) size = InstanceProps.MinimumSizeOnRibbon;
                return size == RibbonToolSize.Default ? RibbonToolSize.Normal : size;
            }
        }

        /// <summary>The item this instance is shown as.</summary>
        internal virtual ToolStripItem CreateUIItem()
        {
            var button = new ToolStripButton();
            button.Click += (s, e) => PerformClick();
            return button;
        }

        /// <summary>A new item for this instance (the host of a shared control is kept: disposing it would
        /// dispose the control).</summary>
        internal ToolStripItem GetUIItem()
        {
            if (UIItem != null && !(UIItem is ToolStripControlHost)) UIItem.Dispose();
            UIItem = CreateUIItem();
            UpdateUIItem();
            return UIItem;
        }

        /// <summary>Shows the shared and instance props on the item.</summary>
        internal virtual void UpdateUIItem()
        {
            var item = UIItem;
            if (item == null) return;
            bool large = SizeOnRibbon == RibbonToolSize.Large;
            item.Text = sharedProps.Caption;
            Image image = (large ? sharedProps.AppearancesLarge.Appearance.Image : sharedProps.AppearancesSmall.Appearance.Image) as Image
                ?? (sharedProps.AppearancesLarge.Appearance.Image ?? sharedProps.AppearancesSmall.Appearance.Image) as Image;
            int side = large ? 32 : 16;
            item.Image = image == null ? null : (image.Width == side && image.Height == side ? image : new Bitmap(image, side, side));
            item.ImageScaling = ToolStripItemImageScaling.None;
            item.TextImageRelation = large ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText;
            item.DisplayStyle = SizeOnRibbon == RibbonToolSize.ImageOnly && image != null ? ToolStripItemDisplayStyle.Image
                : sharedProps.DisplayStyle == ToolDisplayStyle.TextOnlyAlways || image == null ? ToolStripItemDisplayStyle.Text
                : ToolStripItemDisplayStyle.ImageAndText;
            item.Enabled = sharedProps.Enabled;
            item.Available = sharedProps.Visible && (InstanceProps == null || InstanceProps.Visible != DefaultableBoolean.False);
            bool tips = ToolbarsManager == null || ToolbarsManager.ShowToolTips;
            item.ToolTipText = !tips ? null : string.IsNullOrEmpty(sharedProps.ToolTipTitle) ? sharedProps.ToolTipText
                : sharedProps.ToolTipTitle + Environment.NewLine + sharedProps.ToolTipText;
            item.AutoToolTip = false;
            if (sharedProps.MinWidth > 0 && item.Width < sharedProps.MinWidth) item.AutoSize = false;
            if (!item.AutoSize) item.Width = Math.Max(sharedProps.MinWidth, item.GetPreferredSize(Size.Empty).Width);
        }

        /// <summary>Asks the ribbon that shows this instance to lay its items out again.</summary>
        internal void RefreshOwner()
        {
            if (ToolbarsManager != null) ToolbarsManager.RibbonChanged();
        }
    }

    public class ButtonTool : ToolBase
    {
        public ButtonTool(string key) : base(key) { }

        protected internal override ToolBase Clone(bool cloneNewInstance)
        {
            var tool = new ButtonTool(Key);
            tool.InitializeFrom(this, cloneNewInstance);
            return tool;
        }
    }

    public class LabelTool : ToolBase
    {
        public LabelTool(string key) : base(key) { }

        protected internal override ToolBase Clone(bool cloneNewInstance)
        {
            var tool = new LabelTool(Key);
            tool.InitializeFrom(this, cloneNewInstance);
            return tool;
        }

        internal override ToolStripItem CreateUIItem() { return new ToolStripLabel(); }
    }

    /// <summary>
    /// A button that stays down while checked. Changing Checked raises the tool click; in an option set only
    /// one tool is checked at a time.
    /// </summary>
    public class StateButtonTool : ToolBase
    {
        public StateButtonTool(string key) : base(key) { }

        public bool Checked
        {
            get { return SharedProps.Checked; }
            set
            {
                if (SharedProps.Checked == value) return;
                SetChecked(value);
                OnToolClick();
            }
        }

        /// <summary>Unchecks the tool without a click.</summary>
        public void ResetChecked() { SetChecked(false); }

        public OptionSet OptionSet
        {
            get { return SharedProps.OptionSet; }
            set
            {
                if (SharedProps.OptionSet != null) SharedProps.OptionSet.Members.Remove(SharedProps);
                SharedProps.OptionSet = value;
                if (value != null) value.Members.Add(SharedProps);
            }
        }

        public StateButtonToolbarDisplayStyle ToolbarDisplayStyle
        {
            get { return SharedProps.ToolbarDisplayStyle; }
            set { SharedProps.ToolbarDisplayStyle = value; SharedProps.Changed(); }
        }

        private void SetChecked(bool value)
        {
            if (value && SharedProps.OptionSet != null)
            {
                foreach (var member in SharedProps.OptionSet.Members.ToArray())
                {
                    if (member != SharedProps && member.Checked) { member.Checked = false; member.Changed(); }
                }
            }
            SharedProps.Checked = value;
            SharedProps.Changed();
        }

        /// <summary>A click toggles the state; a checked tool of a set that allows no all-up stays checked.</summary>
        internal override void PerformClick()
        {
            if (Checked && OptionSet != null && !OptionSet.AllowAllUp) return;
            Checked = !Checked;
        }

        protected internal override ToolBase Clone(bool cloneNewInstance)
        {
            var tool = new StateButtonTool(Key);
            tool.InitializeFrom(this, cloneNewInstance);
            return tool;
        }

        internal override void UpdateUIItem()
        {
            base.UpdateUIItem();
            var button = UIItem as ToolStripButton;
            if (button != null) button.Checked = Checked;
        }
    }

    /// <summary>A tool that shows a control on the ribbon.</summary>
    public class ControlContainerTool : ToolBase
    {
        public ControlContainerTool(string key) : base(key) { }

        protected internal override ToolBase Clone(bool cloneNewInstance)
        {
            var tool = new ControlContainerTool(Key);
            tool.InitializeFrom(this, cloneNewInstance);
            return tool;
        }

        internal override ToolStripItem CreateUIItem()
        {
            return Control == null ? (ToolStripItem)new ToolStripLabel() : SharedProps.GetControlHost();
        }

        internal override void UpdateUIItem()
        {
            var host = UIItem as ToolStripControlHost;
            if (host == null) { base.UpdateUIItem(); return; }
            host.Enabled = SharedProps.Enabled;
            host.Available = SharedProps.Visible && (InstanceProps == null || InstanceProps.Visible != DefaultableBoolean.False);
        }
    }

    /// <summary>A button that drops its control down in a pop-up below it.</summary>
    public class PopupControlContainerTool : ToolBase
    {
        private ToolStripDropDown popup;

        public PopupControlContainerTool(string key) : base(key) { }

        public bool IsDroppedDown { get { return popup != null && popup.Visible; } }

        /// <summary>Shows the tool pressed (shared by all instances); no click is raised.</summary>
        public bool Checked
        {
            get { return SharedProps.Checked; }
            set { SharedProps.Checked = value; SharedProps.Changed(); }
        }

        internal override void UpdateUIItem()
        {
            base.UpdateUIItem();
            var button = UIItem as ToolStripButton;
            if (button != null) button.Checked = Checked;
        }

        protected internal override ToolBase Clone(bool cloneNewInstance)
        {
            var tool = new PopupControlContainerTool(Key);
            tool.InitializeFrom(this, cloneNewInstance);
            return tool;
        }

        /// <summary>Shows the control below the tool's item.</summary>
        public void DropDown()
        {
            if (Control == null) throw new InvalidOperationException("The tool has no control to drop down.");
            var item = UIItem;
            if (item == null || item.Owner == null || !item.Owner.IsHandleCreated)
                throw new InvalidOperationException("The tool is not shown.");
            if (popup == null)
            {
                popup = new ToolStripDropDown { AutoClose = true, Padding = Padding.Empty };
                popup.Closed += Popup_Closed;
            }
            popup.Items.Clear();
            popup.Items.Add(SharedProps.GetControlHost());
            popup.Show(item.Owner, new Point(item.Bounds.Left, item.Bounds.Bottom));
            OnAfterToolDropdown(new ToolDropdownEventArgs(this));
        }

        public void ClosePopup()
        {
            if (popup != null && popup.Visible) popup.Close(ToolStripDropDownCloseReason.CloseCalled);
        }

        private void Popup_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            OnAfterToolCloseup(new ToolDropdownEventArgs(this));
            // A click elsewhere ends the tool's activation; a click on its own item goes on to OnToolClick.
            var item = UIItem;
            bool onItem = item != null && item.Owner != null && item.Owner.IsHandleCreated
                && item.Owner.RectangleToScreen(item.Bounds).Contains(Control.MousePosition);
            if (!onItem || e.CloseReason != ToolStripDropDownCloseReason.AppClicked) RaiseDeactivate();
        }

        protected virtual void OnAfterToolDropdown(ToolDropdownEventArgs e) { }

        protected virtual void OnAfterToolCloseup(ToolDropdownEventArgs e) { }
    }
}
