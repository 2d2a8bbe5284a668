/*
 * Records the SIM reported by the device in the settings profile's SIM list and tracks which card
 * is current. UpdateBaseFunctionalityInThreadPool is the entry point. When no SIM with a unique id
 * exists, it only clears the current flag on the profile's current card. Otherwise it looks the
 * SIM up by IMSI and ICCID with FindCurrentInKnownSims and adds it through AddToSims if it is
 * absent. It then copies the non-empty reported values onto the card, marks it current and marks
 * the current selection verified. All state lives in MisaliaSettings.Profile.Sims, and the Set
 * helpers each write one property of it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.MobileCore
{
  internal static class BaseSimHandling
  {
    /// <summary>
    /// Shared core logger for the "MOBILE" category; every message here starts with the calling
    /// method's name as argument 0.
    /// </summary>
    private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Core, "MOBILE");
    internal static EventHandler<PropertyChangedEventArgs> SimsPropertyChanged;

    /// <summary>
    /// Read from the profile on every access rather than cached, and may be null when the profile
    /// has no current card.
    /// </summary>
    internal static SimCard CurrentSim
    {
      get
      {
        return MisaliaSettings.Profile.Sims.Current;
      }
    }

    /// <summary>
    /// Every exception is caught and logged at the end, so a failure part way leaves whatever
    /// properties were already written and the caller sees nothing. Null or empty iccId, imsi,
    /// correctedHomeOperatorId and msisdn are skipped rather than stored.
    /// </summary>
    internal static void UpdateBaseFunctionalityInThreadPool(bool simWithUniqueIdExists, string iccId, string imsi, SimSecurity simSecurity, string correctedHomeOperatorId, string msisdn)
    {
      try
      {
        TraceLevel logLevel1 = TraceLevel.Info;
        string format1 = "{0}: simWithUniqueIdExists={1}; iccId={2}; imsi={3}; simSecurity={4}; correctedHomeOperatorId={5}; msisdn={6}";
        object[] args1 = new object[7];
        args1[0] = "BaseSimHandling.UpdateBaseFunctionalityInThreadPool";
        args1[1] = simWithUniqueIdExists.ToString();
        args1[2] = iccId;
        args1[3] = imsi;
        args1[4] = simSecurity.ToString();
        args1[5] = correctedHomeOperatorId;
        args1[6] = msisdn;
        logger.Log(logLevel1, format1, args1);
        if (!simWithUniqueIdExists)
        {
          SimCard currentSim = BaseSimHandling.CurrentSim;
          if (currentSim == null)
            return;
          // Only the flag on the card is cleared; CurrentIsVerified on the collection is left as
          // it was.
          BaseSimHandling.SetIsCurrent(currentSim, false);
        }
        else
        {
          SimCard simCard = BaseSimHandling.FindCurrentInKnownSims(iccId, imsi);
          if (simCard == null)
          {
            // AddToSims returns null when the profile's Add throws, and that is the only way this
            // branch gives up.
            simCard = BaseSimHandling.AddToSims(iccId, imsi);
            if (simCard == null)
            {
              TraceLevel logLevel2 = TraceLevel.Warning;
              string format2 = "{0}: We have failed to add new SIM to the XML profile.";
              object[] args2 = new object[1];
              args2[0] = "BaseSimHandling.UpdateBaseFunctionalityInThreadPool";
              logger.Log(logLevel2, format2, args2);
              return;
            }
          }
          // Empty values never overwrite stored ones, so a partial report keeps the identifiers
          // already saved.
          if (!string.IsNullOrEmpty(iccId))
            simCard.IccId = iccId;
          if (!string.IsNullOrEmpty(imsi))
            simCard.IMSI = imsi;
          // Written unconditionally, unlike the string fields, so an unknown security state
          // replaces a known one.
          simCard.SimSecurity = simSecurity;
          if (!string.IsNullOrEmpty(correctedHomeOperatorId))
            BaseSimHandling.SetHomeOpId(simCard, correctedHomeOperatorId);
          // A reported number only fills an empty OwnNumber. With OwnNumber "" and a reported
          // msisdn it is set; if a number is already stored, it is kept.
          if (!string.IsNullOrEmpty(msisdn) && string.IsNullOrEmpty(simCard.OwnNumber))
            BaseSimHandling.SetOwnNumber(simCard, msisdn);
          // Logs only the transition into selection, not a repeat selection of the same card.
          if (!simCard.IsCurrent)
          {
            TraceLevel logLevel2 = TraceLevel.Info;
            string format2 = "{0}: SIM SELECTION: {1}";
            object[] args2 = new object[2];
            args2[0] = "BaseSimHandling.UpdateBaseFunctionalityInThreadPool";
            args2[1] = simCard.ToString();
            logger.Log(logLevel2, format2, args2);
          }
          // The card is marked current before the collection is marked verified, so both hold once
          // the method returns normally.
          BaseSimHandling.SetIsCurrent(simCard, true);
          BaseSimHandling.SetCurrentIsVerified(true);
        }
      }
      catch (Exception ex)
      {
        logger.Log(TraceLevel.Error, ex);
      }
    }

    /// <summary>
    /// Fills a fresh list from the profile with GetSims(false, list) and returns the first non-null
    /// card that matches through SimCard.Equals(imsi, iccId), or null if none matches.
    /// </summary>
    private static SimCard FindCurrentInKnownSims(string iccId, string imsi)
    {
      List<SimCard> list = new List<SimCard>();
      MisaliaSettings.Profile.Sims.GetSims(false, list);
      foreach (SimCard simCard in list)
      {
        if (simCard != null)
        {
          TraceLevel logLevel = TraceLevel.Verbose;
          string format = "{0}: knownSim: {1}";
          object[] args = new object[2];
          args[0] = "BaseSimHandling.FindCurrentInKnownSims";
          args[1] = simCard.ToString();
          logger.Log(logLevel, format, args);
          if (simCard.Equals(imsi, iccId))
          {
            TraceLevel logLevel1 = TraceLevel.Verbose;
            string format1 = "{0}: found in SIMS";
            object[] args1 = new object[1];
            args1[0] = "BaseSimHandling.FindCurrentInKnownSims";
            logger.Log(logLevel1, format1, args1);
            return simCard;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Creates the card with an empty third argument and false, and turns any exception from Add
    /// into a logged error and a null result.
    /// </summary>
    private static SimCard AddToSims(string iccId, string imsi)
    {
      SimCard simCard = null;
      try
      {
        simCard = MisaliaSettings.Profile.Sims.Add(imsi, iccId, string.Empty, false);
      }
      catch (Exception ex)
      {
        logger.Log(TraceLevel.Error, ex, "BaseSimHandling.AddToSims");
      }
      return simCard;
    }

    private static void SetHomeOpId(SimCard sim, string homeOpId)
    {
      sim.HomeOpId = homeOpId;
    }

    private static void SetOwnNumber(SimCard sim, string ownNumber)
    {
      sim.OwnNumber = ownNumber;
    }

    private static void SetIsCurrent(SimCard sim, bool isCurrent)
    {
      sim.IsCurrent = isCurrent;
    }

    /// <summary>
    /// The verified flag belongs to the SIM collection, not to a single card.
    /// </summary>
    private static void SetCurrentIsVerified(bool currentIsVerified)
    {
      MisaliaSettings.Profile.Sims.CurrentIsVerified = currentIsVerified;
    }
  }
}
