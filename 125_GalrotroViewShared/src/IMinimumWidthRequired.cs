/*
 * Lets a caller pass an integer minimum width to an implementer.
 */
namespace Galrotro.View.Shared
{
    public interface IMinimumWidthRequired
    {
        void SetMinimumWidth(int width);
    }
}
