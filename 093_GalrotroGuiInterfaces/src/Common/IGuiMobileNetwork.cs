namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// A mobile network row as shown in the network list.
    /// </summary>
    public interface IGuiMobileNetwork
    {
        /// <summary>
        /// Network name from GUI configuration.
        /// </summary>
        string Name { get;}


        /// <summary>
        /// Network mcc/mnc number identifier.
        /// </summary>
        string OperatorId { get; }


        /// <summary>
        /// Network bearer.
        /// </summary>
        string Bearer { get; }


        /// <summary>
        /// Network signal strength.
        /// </summary>
        string Status {get; }


        /// <summary>
        /// Network button text.
        /// </summary>
        string ButtonText {get; }
    }
}
