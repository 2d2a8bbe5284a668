using System;
using JetBrains.Annotations;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// A tool provider for tools whose custom tool accepts text. The constructor checks that the
    /// tool is an IContainerTool whose CustomTool is an ITextTool and throws ArgumentException
    /// otherwise, so TextTool is never null once the object exists.
    /// </summary>
    public class TextToolProvider <TItem> : EnableToolProvider <TItem>
    {
        public ITextTool TextTool { get; private set; }

        public TextToolProvider (ITool tool)
            :
                base (tool)
        {
            // Tool is read from the base class, which has already taken the passed tool.
            var container = Tool as IContainerTool;

            if (container == null)
            {
                throw new ArgumentException ("Tool must implement IContainerTool", "tool");
            }

            TextTool = container.CustomTool as ITextTool;

            if (TextTool == null)
            {
                throw new ArgumentException ("Tools custom tool must implement ITextTool", "tool");
            }
        }
    }
}
