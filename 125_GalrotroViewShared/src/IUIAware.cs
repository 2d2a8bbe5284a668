/*
 * Lets an implementer be registered with a UIElement.
 */
namespace Galrotro.View.Shared
{
    public interface IUIAware
    {
        void Register( UIElement uiElement );
    }
}
