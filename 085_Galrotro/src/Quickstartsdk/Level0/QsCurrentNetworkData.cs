namespace Quickstartsdk.Level0
{
    using Galrotro.Jalnetia.Contracts;

    /// <summary>
    /// Data of the currently registered network
    /// </summary>
    internal class QsCurrentNetworkData
    {
        /// <summary>
        /// Gets or sets the network name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the carrier id
        /// </summary>
        public string CarrierId { get; set; }

        /// <summary>
        /// Gets or sets the radio access technology
        /// </summary>
        public JalnetiaRadioAccessTechnology RadioAccessTechnology { get; set; }

        /// <summary>
        /// Gets or sets the network state
        /// </summary>
        public QuickStartNetworkState State { get; set; }

        /// <summary>
        /// Gets or sets the location area code
        /// </summary>
        public string Lac { get; set; }

        /// <summary>
        /// Gets or sets the cell id
        /// </summary>
        public string CellId { get; set; }

        /// <summary>
        /// Gets or sets the RNC id
        /// </summary>
        public string RncId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the device is roaming
        /// </summary>
        public bool Roaming { get; set; }

        /// <summary>
        /// Gets or sets the signal strength
        /// </summary>
        public int SignalStrength { get; set; }

        /// <summary>
        /// Gets or sets the downloaded data amount
        /// </summary>
        public ulong DataDownload { get; set; }

        /// <summary>
        /// Gets or sets the uploaded data amount
        /// </summary>
        public ulong DataUpload { get; set; }
    }
}
