/*
 * Toolbar label tool whose Enabled and Visible map onto the shared tool properties, with
 * VisibleAllowed acting as a gate on showing it. Creating it with a toolbar registers it there and
 * gives it a decoration.
 */
using System.Windows.Forms;
using Galrotro.Resources;
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
    public class LabelTool : Infragistics.Win.UltraWinToolbars.LabelTool, ITool, IHasOptimizedToolSize 
    {
        public IToolDecoration Decoration { get; private set; }
        private bool visibleAllowed;

        public bool Enabled
        {
            get
            {
                return SharedProps.Enabled;
            }
            set
            {
                SharedProps.Enabled = value;
            }
        }

        public bool Visible
        {
            get { return SharedProps.Visible; }
            set
            {
                // While showing is not allowed, requests to show are dropped, but hiding always
                // goes through.
                if (!visibleAllowed && value) return;
                SharedProps.Visible = value;
            }
        }

        public bool VisibleAllowed
        {
            get { return visibleAllowed; }
            set
            {
                visibleAllowed = value;
                // Disallowing hides the tool at once; allowing it again does not show it, so
                // Visible must be set afterwards.
                if (!visibleAllowed)
                {
                    Visible = false;
                }
            }
        }

        public RibbonToolSize ToolSize { get; set; }

        public LabelTool(string key)
            : base(key)
        {
            visibleAllowed = true;
        }

        /// <summary>
        /// The key-only constructor leaves Decoration null.
        /// </summary>
        public LabelTool(string key, IToolbar toolbar) : this(key)
        {
            toolbar.RegisterTool(this);
            Decoration = new ToolDecoration(this);
        }

        protected override ToolBase Clone(bool cloneNewInstance)
        {
            ToolBase result = base.Clone(cloneNewInstance);
            ApplyOptimalToolSize.SetSizeForTool(result, this);
            return result;
        }
    }
}
