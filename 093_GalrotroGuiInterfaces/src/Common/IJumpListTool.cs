/*
 * A jump list entry with text, ImageLocator, visibility and a tag object, plus a method that
 * performs its command.
 */
namespace Galrotro.Gui.Interfaces.Common
{
    public interface IJumpListTool
    {
        void PerformJumpListCommand();

        int ImageLocator { get; set; }

        string Text { get; set; }

        bool Visible { get; set; }

        object Tag { get; set; }
    }
}
