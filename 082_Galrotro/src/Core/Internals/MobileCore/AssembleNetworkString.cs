/*
 * Builds the display text for the mobile network from the network identifier and the bearer type.
 * The identifier is translated through the operator's display names, or kept raw when no entry
 * exists, and the bearer's technology label is appended. The last network, bearer and resulting
 * text are cached per instance so that repeated calls skip the lookup. The result is written into
 * serviceData.NetworkString and also returned.
 */
using System;
using System.Diagnostics;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using static Galrotro.Platform.OPCO;

namespace Galrotro.Core.Internals.MobileCore
{
    internal sealed class AssembleNetworkString
    {
        /// <summary>
        /// Static, so one lock is shared by every instance even though the cache fields belong to
        /// each instance.
        /// </summary>
        private static readonly object LockingObject = new object();

        private string cachedNetwork;
        private string cachedNetworkString;
        private ConnectionType cachedRat;
        private readonly Galrotro.LogEngine.Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.OS);

        internal AssembleNetworkString()
        {
            cachedRat = ConnectionType.None;
        }

        internal string Assemble(ConnectionData serviceData)
        {
            try
            {
                DisplayName displayNames = OpcoSettings.Profile.DisplayNames;

                lock (LockingObject)
                {
                    // An empty network gives an empty string and returns early. The cache is not
                    // touched and nothing is logged.
                    if (String.IsNullOrEmpty(serviceData.Network))
                    {
                        serviceData.NetworkString = String.Empty;
                        return serviceData.NetworkString;
                    }

                    // The cache is reused for the same network when the bearer also matches or is
                    // LowPower. Example: the cached text for network N came from LteFdd, and a
                    // call with N and LowPower returns that same text while cachedRat stays
                    // LteFdd.
                    if (serviceData.Network == cachedNetwork && (serviceData.Bearer == cachedRat || serviceData.Bearer == ConnectionType.LowPower))
                    {
                        serviceData.NetworkString = cachedNetworkString;
                        return serviceData.NetworkString;
                    }

                    cachedNetwork = serviceData.Network;
                    // Exists is checked first, so the indexer is only used for a network that has
                    // an entry. Otherwise the raw network value becomes the base text.
                    cachedNetworkString = displayNames.NetworkName.Exists(cachedNetwork) ? displayNames.NetworkName[cachedNetwork].Val : serviceData.Network;

                    cachedRat = serviceData.Bearer;
                    // Bearers without a case here, such as None or LowPower on a cache miss,
                    // append nothing and leave just the network name.
                    switch (cachedRat)
                    {
                        case ConnectionType.LteAdv1CA:
                        case ConnectionType.LteAdv2CA:
                        AppendRat(displayNames.HSPAPLUS);
                        break;
                        case ConnectionType.WcdmaHsupa:
                        AppendRat(displayNames.HSUPA);
                        break;
                        case ConnectionType.WcdmaHsdpa:
                        AppendRat(displayNames.HSDPA);
                        break;
                        case ConnectionType.WcdmaUmts:
                        AppendRat(displayNames.G3);
                        break;
                        case ConnectionType.GsmNA:
                        AppendRat(displayNames.GSM);
                        break;
                        case ConnectionType.GsmGprs:
                        AppendRat(displayNames.GPRS);
                        break;
                        case ConnectionType.GsmEdge:
                        {
                            // When the EDGE label is empty, the GPRS label is used instead.
                            var rat = String.IsNullOrEmpty(displayNames.EDGE) ? displayNames.GPRS : displayNames.EDGE;
                            AppendRat(rat);
                            break;
                        }
                        case ConnectionType.Hspa:
                        AppendRat(displayNames.HSPA);
                        break;
                        case ConnectionType.LteLte:
                        case ConnectionType.LteLteAdv:
                        case ConnectionType.LteFdd:
                        case ConnectionType.LteTdd:
                        case ConnectionType.Lte700:
                        case ConnectionType.Lte800:
                        case ConnectionType.Lte1500:
                        case ConnectionType.Lte2600:
                        AppendRat(displayNames.LTE);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // On any exception the text becomes "?", and this is still written to serviceData
                // and logged below.
                cachedNetworkString = "?";
                logger.Log(TraceLevel.Error, ex, "AssembleNetworkString");
            }

            // Both the freshly built text and the failure text reach this point. The early returns
            // above skip this log entry.
            serviceData.NetworkString = cachedNetworkString;
            logger.Log(System.Diagnostics.TraceLevel.Info, "AssembleNetworkString:{0};B={1};N={2}", cachedNetworkString, cachedRat, cachedNetwork);
            return serviceData.NetworkString;
        }

        private void AppendRat(string rat)
        {
            // The label is joined with one space. Example: base "Net" and label "LTE" give "Net
            // LTE".
            cachedNetworkString = cachedNetworkString + " " + rat;
        }
    }
}
