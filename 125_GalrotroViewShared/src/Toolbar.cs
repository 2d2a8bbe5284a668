using System;
using System.Collections.Generic;
using System.ComponentModel;
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// The ribbon of the main window: the toolbars manager through which the tabs (functions),
    /// their tools and option sets are registered.
    /// </summary>
    public class Toolbar : UltraToolbarsManager, IToolbar
    {
        private readonly List<IFunction> functions = new List<IFunction>();

        public Toolbar()
        {
        }

        public Toolbar(IContainer container)
            : base(container)
        {
        }

        public string Key { get; set; }

        public event BeforeRibbonTabSelectedEventHandler BeforeTabSelected
        {
            add { BeforeRibbonTabSelected += value; }
            remove { BeforeRibbonTabSelected -= value; }
        }

        public event RibbonTabEventHandler AfterTabSelected
        {
            add { AfterRibbonTabSelected += value; }
            remove { AfterRibbonTabSelected -= value; }
        }

        /// <summary>
        /// Raised with the new state after the ribbon was minimized or restored.
        /// </summary>
        public event Action<bool> IsMinimizedChanged;

        public void Hide()
        {
            Ribbon.Visible = false;
        }

        public void Show()
        {
            Ribbon.Visible = true;
        }

        protected override void OnAfterRibbonMinimizedStateChanged(EventArgs e)
        {
            base.OnAfterRibbonMinimizedStateChanged(e);
            var handler = IsMinimizedChanged;
            if (handler != null)
            {
                handler(Ribbon.IsMinimized);
            }
        }

        public bool IsMinimized
        {
            get { return Ribbon.IsMinimized; }
            set { Ribbon.IsMinimized = value; }
        }

        public bool MinimizedRibbonStateInitiatedByUser
        {
            get { return RibbonMinimizedByUser; }
        }

        public ApplicationMenu ApplicationMenu
        {
            get { return Ribbon.ApplicationMenu; }
        }

        public IEnumerable<IFunction> Functions
        {
            get { return functions; }
        }

        /// <summary>
        /// The height the ribbon takes in the window.
        /// </summary>
        public int Height
        {
            get { return RibbonHeight; }
        }

        /// <summary>
        /// Adds a function; a function that is a ribbon tab is shown on the ribbon.
        /// </summary>
        public void AddTab(IFunction function)
        {
            functions.Add(function);
            var tab = function as RibbonTab;
            if (tab != null && !Ribbon.Tabs.Contains(tab))
            {
                Ribbon.Tabs.Add(tab);
            }
        }

        /// <summary>
        /// Puts the tab at the given place in the ribbon's tab row.
        /// </summary>
        public void PreserveTabOrder(int index, Tab tab)
        {
            Ribbon.Tabs.Insert(index, tab);
        }

        public void RegisterTool(ITool tool)
        {
            var toolBase = tool as ToolBase;
            if (toolBase != null && !Tools.Exists(toolBase.Key))
            {
                Tools.Add(toolBase);
            }
        }

        public void AddOptionSet(OptionSet optionSet)
        {
            OptionSets.Add(optionSet);
        }
    }
}
