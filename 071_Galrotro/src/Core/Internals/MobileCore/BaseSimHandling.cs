/*
 * Records the SIM found in the device into the stored settings profile. When the SIM has a unique
 * identity, the matching known SIM is looked up by IMSI and ICCID, or added to the profile if
 * there is none. That SIM is then refreshed with the new values and marked current. Otherwise the
 * previously current SIM is only unmarked. Errors are logged rather than thrown.
 */
using System.Diagnostics;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.MobileCore
{
    static internal class BaseSimHandling
    {
        static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Custom, "MOBILE");

        /// <summary>
        /// Reads the current SIM from the profile on every use, so it reflects the latest IsCurrent
        /// changes; the caller checks it for null.
        /// </summary>
        static internal SimCard CurrentSim { get { return Galrotro.DataAccessor.MisaliaSettings.Profile.Sims.Current; } }

        static internal void UpdateBaseFunctionalityInThreadPool(bool simWithUniqueIdExists, string iccId,
            string imsi, SimSecurity simSecurity, string correctedHomeOperatorId, string msisdn)
        {
            // The catch below takes every exception and logs it, so a caller on a pool thread
            // never sees a failure from this update.
            try
            {
                logger.Log(TraceLevel.Info, "{0}: simWithUniqueIdExists={1}; iccId={2}; imsi={3}; simSecurity={4}; correctedHomeOperatorId={5}; msisdn={6}",
                                            "BaseSimHandling.UpdateBaseFunctionalityInThreadPool", simWithUniqueIdExists.ToString(), iccId,
                                            imsi, simSecurity.ToString(), correctedHomeOperatorId, msisdn);
                if(simWithUniqueIdExists)
                {
                    SimCard destinationSim = FindCurrentInKnownSims(iccId, imsi);
                    if(destinationSim == null)
                    {
                        // An unknown SIM is added to the profile; if adding fails, the update
                        // stops without changing the current selection.
                        destinationSim = AddToSims(iccId, imsi);
                        if(destinationSim == null)
                        {
                            logger.Log(TraceLevel.Warning, "{0}: We have failed to add new SIM to the XML profile.", "BaseSimHandling.UpdateBaseFunctionalityInThreadPool");
                            return;
                        }
                    }

                    // Empty ICCID, IMSI or operator values never overwrite stored ones, while the
                    // security state is always overwritten.
                    if(!string.IsNullOrEmpty(iccId))
                        destinationSim.IccId = iccId;
                    if(!string.IsNullOrEmpty(imsi))
                        destinationSim.IMSI = imsi;
                    destinationSim.SimSecurity = simSecurity;
                    if(!string.IsNullOrEmpty(correctedHomeOperatorId))
                        destinationSim.HomeOpId = correctedHomeOperatorId;
                    // The phone number is filled in only when none is stored, so a number already
                    // in the profile is kept.
                    if(!string.IsNullOrEmpty(msisdn) && string.IsNullOrEmpty(destinationSim.OwnNumber))
                        destinationSim.OwnNumber = msisdn;

                    if(!destinationSim.IsCurrent)
                    {
                        logger.Log(TraceLevel.Info, "{0}: SIM SELECTION: {1}", "BaseSimHandling.UpdateBaseFunctionalityInThreadPool", destinationSim.ToString());
                    }

                    destinationSim.IsCurrent = true;
                    // After the SIM is marked current, the profile's current SIM is flagged as
                    // verified.
                    Galrotro.DataAccessor.MisaliaSettings.Profile.Sims.CurrentIsVerified = true;
                }
                else
                {
                    // Without a unique identity no SIM is selected, and the previously current
                    // one, if any, loses its current mark.
                    SimCard currentSim = CurrentSim;
                    if(currentSim != null)
                        currentSim.IsCurrent = false;
                }
            }
            catch(System.Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Fills a new list from the profile and returns the first non-null entry that
        /// SimCard.Equals matches on IMSI and ICCID, or null when none matches.
        /// </summary>
        static SimCard FindCurrentInKnownSims(string iccId, string imsi)
        {
            System.Collections.Generic.List<SimCard> knowenSims = new System.Collections.Generic.List<SimCard>();
            Galrotro.DataAccessor.MisaliaSettings.Profile.Sims.GetSims(knowenSims);
            foreach (SimCard knownSim in knowenSims)
            {
                if(knownSim != null)
                {
                    logger.Log(TraceLevel.Verbose, "{0}: knownSim: {1}", "BaseSimHandling.FindCurrentInKnownSims", knownSim.ToString());
                    if(knownSim.Equals(imsi, iccId))
                    {
                        logger.Log(TraceLevel.Verbose, "{0}: found in SIMS", "BaseSimHandling.FindCurrentInKnownSims");
                        return knownSim;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Adds the SIM with an empty third argument; any exception is logged and null is returned,
        /// which the caller treats as failure.
        /// </summary>
        static SimCard AddToSims(string iccId, string imsi)
        {
            SimCard destinationSim = null;
            try
            {
                destinationSim = Galrotro.DataAccessor.MisaliaSettings.Profile.Sims.Add(imsi, iccId, string.Empty);
            }
            catch(System.Exception exception)
            {
                logger.Log(TraceLevel.Error, exception, "BaseSimHandling.AddToSims");
            }
            return destinationSim;
        }
    }
}
