/*
 * Holds an editable copy of a network details source. The constructor copies its three values,
 * IsModified compares the copy with the source field by field, and UpdateProxy writes the copy
 * back.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.Model.Connection
{
    internal class NetworkDetails : INetworkDetails, IModifyable
    {
        private readonly INetworkDetails proxy;

        public bool UseManual { get; set; }
        public string Primary { get; set; }
        public string Secondary { get; set; }

        public bool IsModified
        {
            get { return UseManual != proxy.UseManual || Primary != proxy.Primary || Secondary != proxy.Secondary; }
        }

        /// <summary>
        /// The source is read only once, here, so a later change in the source makes IsModified
        /// true until the copy is edited to match.
        /// </summary>
        public NetworkDetails(INetworkDetails proxy)
        {
            this.proxy = proxy;

            UseManual = this.proxy.UseManual;
            Primary = this.proxy.Primary;
            Secondary = this.proxy.Secondary;
        }

        public void UpdateProxy()
        {
            proxy.UseManual = UseManual;
            proxy.Primary = Primary;
            proxy.Secondary = Secondary;
        }
    }
}
