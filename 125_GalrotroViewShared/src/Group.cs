using System.Collections.Generic;
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// A group of tools on a ribbon tab. The tools (registered with the toolbar by their own
    /// constructors) are shown in the order AllTools gives them.
    /// </summary>
    public class Group : RibbonGroup, IGroup
    {
        private List<ITool> tools = new List<ITool>();

        public Group(string key)
            : base(key)
        {
        }

        public int Count
        {
            get { return tools.Count; }
        }

        /// <summary>
        /// Setting replaces the group's tools by the ones given, in their order.
        /// </summary>
        public IEnumerable<ITool> AllTools
        {
            get { return tools; }
            protected set
            {
                tools = new List<ITool>(value);
                Tools.Clear();
                foreach (ITool tool in tools)
                {
                    var toolBase = tool as ToolBase;
                    if (toolBase != null)
                    {
                        Tools.Add(toolBase);
                    }
                }
            }
        }

        /// <summary>
        /// The tool that opens the group's dialog (the launcher in the group's caption).
        /// </summary>
        public ITool DialogBoxLauncher { get; set; }

        public ITool GetTool(string key)
        {
            return tools.Find(tool => tool.Key == key);
        }

        public void EnableTools(bool enabled)
        {
            foreach (ITool tool in tools)
            {
                tool.Enabled = enabled;
            }
        }
    }
}
