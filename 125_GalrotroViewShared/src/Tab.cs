using System;
using System.Collections.Generic;
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// A ribbon tab (a function of the main window) holding groups of tools; it joins the
    /// toolbar's ribbon when it is created.
    /// </summary>
    public class Tab : RibbonTab, IFunction
    {
        private readonly List<IGroup> groups = new List<IGroup>();
        private bool isEnabled = true;

        public event Action VisibleChanged;

        public Tab(string key, IToolbar toolbar)
            : base(key)
        {
            toolbar.AddTab(this);
        }

        public Tab(string key, IToolbar toolbar, List<IGroup> groups, string caption)
            : this(key, toolbar)
        {
            Caption = caption;
            AddGroups(groups);
        }

        public IEnumerable<IGroup> FunctionGroups
        {
            get { return groups; }
        }

        public string HelpContextName { get; set; }

        /// <summary>
        /// The caption of the contextual tab group the tab is shown under.
        /// </summary>
        public string UpperCaption
        {
            get { return Caption; }
        }

        /// <summary>
        /// Enables or disables the tools of all the tab's groups.
        /// </summary>
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                foreach (IGroup group in groups)
                {
                    group.EnableTools(value);
                }
            }
        }

        public new bool Visible
        {
            get { return base.Visible; }
            set
            {
                if (base.Visible == value)
                {
                    return;
                }
                base.Visible = value;
                var handler = VisibleChanged;
                if (handler != null)
                {
                    handler();
                }
            }
        }

        public void Select()
        {
            if (Ribbon != null)
            {
                Ribbon.SelectedTab = this;
            }
        }

        protected void AddGroups(IEnumerable<IGroup> newGroups)
        {
            foreach (IGroup group in newGroups)
            {
                groups.Add(group);
                var ribbonGroup = group as RibbonGroup;
                if (ribbonGroup != null)
                {
                    Groups.Add(ribbonGroup);
                }
            }
        }
    }
}
