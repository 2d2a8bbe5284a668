/*
 * A tool with a checked state that hosts an ICustomTool.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
    public interface IContainerTool : ITool, IToolBase, IKeyObject
    {
        ICustomTool CustomTool { get;}

        bool Checked { get; set; }

    }
}
