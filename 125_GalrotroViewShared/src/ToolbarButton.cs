using System;
using System.Diagnostics;
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// A class representing the buttons on the top toolbars (Disconnect, Preferences, Read SMS etc.)
    /// </summary>
    public class ToolbarButton : ButtonTool, IMenuTool, IHasOptimizedToolSize
    {
        private static readonly UserInterfaceLog logger = UserInterfaceLog.GetLogger();

        /// <summary>
        /// When false, Visible can only be set to false; requests to show the button are ignored.
        /// </summary>
        private bool visibleAllowed;

        public IToolDecoration Decoration { get; private set; }

        /// <summary>
        /// Registering with the toolbar lets its ToolClick be handled centrally; the protected
        /// constructor skips this and leaves Decoration null.
        /// </summary>
        public ToolbarButton(string key, IToolbar toolbar) : this(key)
        {
            //Register with Toolbar Factory - so ToolClick can be handled globally.
            toolbar.RegisterTool(this);
            Decoration = new ToolDecoration(this);
        }

        protected ToolbarButton(string key) : base(key)
        {
            visibleAllowed = true;
        }

        /// <summary>
        /// Gets or sets Enabled
        /// </summary>
        public bool Enabled
        {
            get { return SharedProps.Enabled; }
            set { SharedProps.Enabled = value; }
        }

        /// <summary>
        /// Gets or sets Visible
        /// </summary>
        public bool Visible
        {
            get { return SharedProps.Visible; }
            set
            {
                // Hiding is always allowed, showing only while VisibleAllowed is true.
                if (!visibleAllowed && value)
                {
                    return;
                }
                SharedProps.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets VisibleAllowed
        /// </summary>
        public bool VisibleAllowed
        {
            get { return visibleAllowed; }
            set
            {
                visibleAllowed = value;
                if (!visibleAllowed)
                {
                    // Turning VisibleAllowed off also hides the button at once, so it cannot stay
                    // shown.
                    Visible = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets ClickAction
        /// </summary>
        public Action ClickAction { get; set; }

        /// <summary>
        /// Whether the tool starts a new group
        /// </summary>
        public bool IsFirstInGroup { get; set; }

        /// <summary>
        /// The size of the tool
        /// </summary>
        public RibbonToolSize ToolSize { get; set; }

        public void InvokeToolClick()
        {
            OnToolClick();
        }

        protected override void OnToolClick(ToolClickEventArgs e)
        {
            logger.Log(TraceLevel.Info, "Tool clicked: {0}", Key);
            // A ClickAction takes priority; only without one is the command looked up by the tool
            // key.
            if (ClickAction != null)
            {
                ClickAction();
            }
            else
            {
                CommandFactory.PerformCommand(this, Key);
            }
        }

        /// <summary>
        /// Clones use the key-only constructor, so they are not registered with the toolbar again
        /// and have no Decoration.
        /// </summary>
        protected override ToolBase Clone(bool cloneNewInstance)
        {
            var newItem = new ToolbarButton(Key);
            newItem.InitializeFrom(this, cloneNewInstance);

            ApplyOptimalToolSize.SetSizeForTool(newItem, this);
            return newItem;
        }

        protected override void InitializeFrom(ToolBase sourceTool, bool cloneNewInstance)
        {
            var tool = sourceTool as ToolbarButton;
            if (tool == null)
            {
                throw new ArgumentException("sourceTool");
            }
            // ClickAction is copied first; IsFirstInGroup is written after the base copy so the
            // base call cannot overwrite it.
            ClickAction = tool.ClickAction;
            base.InitializeFrom(sourceTool, cloneNewInstance);
            InstanceProps.IsFirstInGroup = tool.IsFirstInGroup;
        }
    }
}
