using System.Drawing;
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Resources;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// The caption, tooltip and image of a ribbon tool, kept in the tool's shared properties; the
    /// *Resource setters take the name of a string or image of Galrotro.Resources.
    /// </summary>
    public sealed class ToolDecoration : IToolDecoration
    {
        private readonly ToolBase tool;

        public ToolDecoration(ToolBase tool)
        {
            this.tool = tool;
        }

        public string Caption
        {
            get { return tool.SharedProps.Caption; }
            set { tool.SharedProps.Caption = value; }
        }

        public string Tooltip
        {
            get { return tool.SharedProps.ToolTipText; }
            set { tool.SharedProps.ToolTipText = value; }
        }

        public string TooltipTitle
        {
            get { return tool.SharedProps.ToolTipTitle; }
            set { tool.SharedProps.ToolTipTitle = value; }
        }

        public Image Image
        {
            get { return tool.SharedProps.AppearancesLarge.Appearance.Image as Image; }
            set
            {
                tool.SharedProps.AppearancesLarge.Appearance.Image = value;
                tool.SharedProps.AppearancesSmall.Appearance.Image = value;
            }
        }

        public string CaptionResource
        {
            set { Caption = Strings.ResourceManager.GetString(value); }
        }

        public string TooltipResource
        {
            set { Tooltip = Strings.ResourceManager.GetString(value); }
        }

        public string TooltipTitleResource
        {
            set { TooltipTitle = Strings.ResourceManager.GetString(value); }
        }

        public string ImageResource
        {
            set { Image = Images.ResourceManager.GetObject(value) as Image; }
        }
    }
}
