namespace Galrotro.View.Status
{
    /// <summary>
    /// Constants are compiled into callers, so a changed value needs them rebuilt.
    /// </summary>
    internal sealed class SharedDimensions
    {
        /// <summary>
        /// Represents the vertical center of the attributes column.
        /// </summary>
        public const int AttributesCenterX = 219;
    }
}
