/*
 * Builds the display text for a mobile network by mapping the network name through the OpCo
 * display-name settings and appending a label for the radio access type of the bearer. Assemble
 * writes the result into the passed connection data and returns it. The last network, bearer and
 * text are cached per instance, so repeated calls for the same network skip the rebuild. An
 * exception during assembly yields "?" as the text.
 */
namespace Galrotro.Core.Internals.MobileCore
{
    using System;
    using System.Diagnostics;

    using Galrotro.LogEngine;

    /// <summary>
    /// Assembles Network string given from Service depending on RAT.
    /// </summary>
    internal sealed class AssembleNetworkString
    {
        /// <summary>
        /// Static, so this one lock is shared by every instance, even though the cached fields it
        /// guards belong to each instance.
        /// </summary>
        private static readonly object LockingObject = new object();

        private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.CoreGeneral);

        /// <summary>
        /// Network name the cached text was built for; it is null until the first non-empty network
        /// is assembled, so the first such call always rebuilds.
        /// </summary>
        private string cachedNetwork;

        private string cachedNetworkString;

        private Galrotro.Data.ConnectionType cachedRat;

        internal AssembleNetworkString()
        {
            this.cachedRat = Data.ConnectionType.Unknown;
        }

        internal string Assemble(Galrotro.Data.ConnectionData serviceData)
        {
            try
            {
                var displayNameSettings = Galrotro.DataAccessor.OpcoSettings.Profile.DisplayNames;

                lock (LockingObject)
                {
                    // An empty or null network clears the text and returns before the cache is
                    // touched, so the cache still holds the earlier network for the next call.
                    if (string.IsNullOrEmpty(serviceData.Network))
                    {
                        serviceData.NetworkString = string.Empty;
                        return serviceData.NetworkString;
                    }

                    if (serviceData.Network == this.cachedNetwork)
                    {
                        // Cached text is reused when the bearer is unchanged or when its integer
                        // value is 2048; in the second case the text keeps the label of the
                        // earlier bearer.
                        if ((serviceData.Bearer == this.cachedRat) || ((int)serviceData.Bearer == 2048))
                        {
                            serviceData.NetworkString = this.cachedNetworkString;
                            return serviceData.NetworkString;
                        }
                    }

                    this.cachedNetwork = serviceData.Network;
                    // Uses the configured display name when one exists for this network, otherwise
                    // the raw name. The RAT label is appended afterwards: "Net" with a Umts bearer
                    // and a G3 label of "3G" becomes "Net 3G". Bearers not listed in the switch
                    // get no suffix.
                    this.cachedNetworkString = displayNameSettings.NetworkName.Exists(this.cachedNetwork) ? displayNameSettings.NetworkName[this.cachedNetwork].Val : serviceData.Network;
                    this.cachedRat = serviceData.Bearer;

                    switch (this.cachedRat)
                    {
                        case Galrotro.Data.ConnectionType.DchHspaPlus:
                        case Galrotro.Data.ConnectionType.FachHspaPlus:
                            this.AppendRat(displayNameSettings.HSPAPLUS);
                            break;
                        case Galrotro.Data.ConnectionType.DchHsUpa:
                            this.AppendRat(displayNameSettings.HSUPA);
                            break;
                        case Galrotro.Data.ConnectionType.DchHsDpa:
                            this.AppendRat(displayNameSettings.HSDPA);
                            break;
                        case Galrotro.Data.ConnectionType.Umts:
                            this.AppendRat(displayNameSettings.G3);
                            break;
                        case Galrotro.Data.ConnectionType.Gsm:
                            this.AppendRat(displayNameSettings.GSM);
                            break;
                        case Galrotro.Data.ConnectionType.Gprs:
                            this.AppendRat(displayNameSettings.GPRS);
                            break;
                        case Galrotro.Data.ConnectionType.Edge:
                            // Falls back to the GPRS label when no EDGE label is configured.
                            var edge = string.IsNullOrEmpty(displayNameSettings.EDGE) ? displayNameSettings.GPRS : displayNameSettings.EDGE;
                            this.AppendRat(edge);
                            break;
                        case Galrotro.Data.ConnectionType.Hspa:
                            this.AppendRat(displayNameSettings.HSPA);
                            break;
                        case Galrotro.Data.ConnectionType.Lte:
                        case Data.ConnectionType.LteA:
                        case Data.ConnectionType.LteAPlus:
                        case Data.ConnectionType.Lte2CA:
                        case Data.ConnectionType.Lte3CA:
                        case Data.ConnectionType.Lte4CA:
                        case Data.ConnectionType.Lte5CA:
                            this.AppendRat(displayNameSettings.LTE);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The "?" is stored in the cache; if the network and bearer were already recorded
                // before the failure, later calls with the same values reuse it.
                this.cachedNetworkString = "?";
                this.logger.Log(TraceLevel.Error, ex, "AssembleNetworkString");
            }

            // Runs outside the lock, after either the rebuild or the exception path.
            serviceData.NetworkString = this.cachedNetworkString;
            this.logger.Log(TraceLevel.Info, "AssembleNetworkString:{0};B={1};N={2}", this.cachedNetworkString, this.cachedRat, this.cachedNetwork);
            return serviceData.NetworkString;
        }

        private void AppendRat(string rat)
        {
            // Adds a space and then the label; a null label leaves a single trailing space.
            this.cachedNetworkString = this.cachedNetworkString + " " + rat;
        }
    }
}
