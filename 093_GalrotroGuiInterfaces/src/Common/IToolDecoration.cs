/*
 * Holds how a tool is shown: caption, tooltip, tooltip title and image. Each of these can also be
 * set by resource name through a write-only property.
 */
using System.Drawing;


namespace Galrotro.Gui.Interfaces.Common
{
  public interface IToolDecoration
  {
    string Caption { get; set; }
    string CaptionResource { set; }
    string ImageResource { set; }
    string TooltipResource { set; } 
    string TooltipTitleResource { set; }
    string TooltipTitle { get; set; }
    string Tooltip { get; set; }
    Image Image { get; set;}
  }
}
