/*
 * Adapts an ITool to IToolAdapter by writing visibility and caption straight through to the
 * wrapped tool, keeping only the tool reference.
 */
namespace Galrotro.View.Shared
{
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.View;

    public class GenericToolAdapter : IToolAdapter
    {
        private readonly ITool tool;

        public GenericToolAdapter(ITool tool)
        {
            this.tool = tool;
        }

        #region IToolAdapter implementation

        public void SetVisible(bool visible)
        {
            this.tool.Visible = visible;
        }

        public void SetCaption(string caption)
        {
            this.tool.Decoration.Caption = caption;
        }

        #endregion

    }
}
