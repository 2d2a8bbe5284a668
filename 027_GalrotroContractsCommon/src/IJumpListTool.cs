/*
 * Jump list entry with text, an image locator, visibility and a free object Tag;
 * PerformJumpListCommand invokes it.
 */
namespace Galrotro.Contracts.Common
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
