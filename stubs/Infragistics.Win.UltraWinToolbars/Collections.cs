// Stand-in for Infragistics' toolbar collections, written from the callers: tools, tabs, groups and contextual
// tab groups kept in order and found by key (a missing key gives null).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>A keyed, ordered list that tells its owner about changes.</summary>
    public abstract class KeyedCollection<T> : IEnumerable<T> where T : class
    {
        protected readonly List<T> items = new List<T>();

        protected abstract string KeyOf(T item);
        protected virtual void OnChanged() { }

        public int Count { get { return items.Count; } }
        public T this[int index] { get { return items[index]; } }

        public T this[string key]
        {
            // A key with no item gives null here, where Infragistics' keyed collections throw.
            // Exists depends on this null.
            get { return items.Find(i => KeyOf(i) == key); }
        }

        public bool Exists(string key) { return this[key] != null; }
        public bool Contains(T item) { return items.Contains(item); }
        public int IndexOf(T item) { return items.IndexOf(item); }

        public void Remove(T item)
        {
            if (items.Remove(item)) OnChanged();
        }

        public void Remove(string key)
        {
            var item = this[key];
            if (item != null) Remove(item);
        }

        public virtual void Clear()
        {
            items.Clear();
            OnChanged();
        }

        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }

    /// <summary>
    /// The tools of a group, menu area or toolbar: adding a root tool adds a new instance of it.
    /// </summary>
    public class ToolsCollection : KeyedCollection<ToolBase>
    {
        private readonly Func<UltraToolbarsManager> manager;

        internal ToolsCollection(Func<UltraToolbarsManager> manager) { this.manager = manager; }

        internal UltraToolbarsManager Manager { get { return manager(); } }

        protected override string KeyOf(ToolBase item) { return item.Key; }

        protected override void OnChanged()
        {
            var m = Manager;
            if (m != null) m.RibbonChanged();
        }

        public virtual ToolBase Add(ToolBase tool)
        {
            if (tool == null) throw new ArgumentNullException("tool");
            var m = Manager ?? tool.ToolbarsManager;
            if (m != null && tool.IsRootTool && !m.Tools.Contains(tool)) m.Tools.Add(tool);
            var instance = tool.IsRootTool ? tool.Clone(true) : tool;
            if (instance.ToolbarsManager == null) instance.ToolbarsManager = m;
            instance.OwnerCollection = this;
            items.Add(instance);
            OnChanged();
            return instance;
        }

        public void AddRange(ToolBase[] tools)
        {
            foreach (var tool in tools) Add(tool);
        }

        /// <summary>Adds an instance of the manager's root tool of that key.</summary>
        public ToolBase AddTool(string key)
        {
            var m = Manager;
            if (m == null) throw new InvalidOperationException("The collection belongs to no toolbars manager.");
            var tool = m.Tools[key];
            if (tool == null) throw new ArgumentException("No tool with the key " + key, "key");
            return Add(tool);
        }

        public ToolBase InsertTool(int index, string key)
        {
            var tool = AddTool(key);
            items.Remove(tool);
            items.Insert(index, tool);
            OnChanged();
            return tool;
        }
    }

    /// <summary>The manager's root tools, one per key.</summary>
    public class RootToolsCollection : ToolsCollection
    {
        private readonly UltraToolbarsManager owner;

        internal RootToolsCollection(UltraToolbarsManager owner) : base(() => owner) { this.owner = owner; }

        public override ToolBase Add(ToolBase tool)
        {
            if (tool == null) throw new ArgumentNullException("tool");
            if (Exists(tool.Key)) throw new ArgumentException("A tool with the key " + tool.Key + " exists already.", "tool");
            tool.ToolbarsManager = owner;
            items.Add(tool);
            return tool;
        }
    }

    public class OptionSetCollection : KeyedCollection<OptionSet>
    {
        protected override string KeyOf(OptionSet item) { return item.Key; }

        public OptionSet Add(OptionSet optionSet)
        {
            items.Add(optionSet);
            return optionSet;
        }

        public OptionSet Add(string key) { return Add(new OptionSet(key)); }
    }

    public class RibbonTabCollection : KeyedCollection<RibbonTab>
    {
        private readonly Ribbon ribbon;

        internal RibbonTabCollection(Ribbon ribbon) { this.ribbon = ribbon; }

        protected override string KeyOf(RibbonTab item) { return item.Key; }
        protected override void OnChanged() { ribbon.Changed(); }

        public RibbonTab Add(RibbonTab tab)
        {
            tab.Ribbon = ribbon;
            items.Add(tab);
            OnChanged();
            return tab;
        }

        public RibbonTab Add(string key) { return Add(new RibbonTab(key)); }

        public void Insert(int index, RibbonTab tab)
        {
            items.Remove(tab);
            tab.Ribbon = ribbon;
            items.Insert(Math.Min(index, items.Count), tab);
            OnChanged();
        }

        public void AddRange(RibbonTab[] tabs)
        {
            foreach (var tab in tabs) Add(tab);
        }
    }

    public class RibbonGroupCollection : KeyedCollection<RibbonGroup>
    {
        private readonly RibbonTab tab;

        internal RibbonGroupCollection(RibbonTab tab) { this.tab = tab; }

        protected override string KeyOf(RibbonGroup item) { return item.Key; }
        protected override void OnChanged() { tab.Changed(); }

        public RibbonGroup Add(RibbonGroup group)
        {
            group.Tab = tab;
            items.Add(group);
            OnChanged();
            return group;
        }

        public RibbonGroup Add(string key) { return Add(new RibbonGroup(key)); }

        public void AddRange(RibbonGroup[] groups)
        {
            foreach (var group in groups) Add(group);
        }
    }

    public class ContextualTabGroupCollection : KeyedCollection<ContextualTabGroup>
    {
        private readonly Ribbon ribbon;

        internal ContextualTabGroupCollection(Ribbon ribbon) { this.ribbon = ribbon; }

        protected override string KeyOf(ContextualTabGroup item) { return item.Key; }
        protected override void OnChanged() { ribbon.Changed(); }

        public ContextualTabGroup Add(ContextualTabGroup group)
        {
            group.Ribbon = ribbon;
            items.Add(group);
            OnChanged();
            return group;
        }

        public override void Clear()
        {
            foreach (var group in items)
                foreach (var tab in group.Tabs) tab.ContextualTabGroup = null;
            base.Clear();
        }
    }

    /// <summary>The tabs of one contextual tab group (they stay in the ribbon's Tabs).</summary>
    public class ContextualTabGroupTabsCollection : KeyedCollection<RibbonTab>
    {
        private readonly ContextualTabGroup group;

        internal ContextualTabGroupTabsCollection(ContextualTabGroup group) { this.group = group; }

        protected override string KeyOf(RibbonTab item) { return item.Key; }
        protected override void OnChanged() { if (group.Ribbon != null) group.Ribbon.Changed(); }

        public RibbonTab Add(RibbonTab tab)
        {
            tab.ContextualTabGroup = group;
            if (group.Ribbon != null && !group.Ribbon.Tabs.Contains(tab)) group.Ribbon.Tabs.Add(tab);
            items.Add(tab);
            OnChanged();
            return tab;
        }
    }
}
