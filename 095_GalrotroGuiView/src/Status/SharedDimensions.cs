/*
 * Holds a single horizontal layout constant for other status view code.
 */
namespace Galrotro.Gui.View.Status
{
    internal sealed class SharedDimensions
    {
        public const int AttributesCenterX = 219;
    }
}
