namespace Galrotro.Contracts.Common
{
    /// <summary>
    /// Interface defining all additional decorations a tool can supply to a host if instructed to do so by the host
    /// </summary>
    public interface IToolDecorator
    {
        /// <summary>
        /// In the event that the Host wishes to decorate the UI, it supplies itself as the decorator, and gets provided with the tool.
        /// </summary>
        void Decorate(ITool tool);
    }
}
