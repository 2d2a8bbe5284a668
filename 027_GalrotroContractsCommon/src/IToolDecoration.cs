/*
 * Tool appearance. Caption, tooltip, tooltip title and image can be read and written directly,
 * while the four Resource properties are write-only.
 */
using System.Drawing;

namespace Galrotro.Contracts.Common
{
    public interface IToolDecoration
    {
        string CaptionResource { set; }

        string ImageResource { set; }

        string TooltipResource { set; }

        string TooltipTitleResource { set; }

        string TooltipTitle { get; set; }

        string Tooltip { get; set; }

        string Caption { get; set; }

        Image Image { get; set; }
    }
}
