/*
 * Maps a home operator id to a corrected operator id using the IMSI. CorrectLongerOpCos first asks
 * IsDonorOpco whether the id matches an Opcos list entry that has receiver opcos; if so, that
 * entry's CorrectOpcoId picks the id from the IMSI. For ids beginning with 40575,
 * CorrectIndianOpCos then picks a six-digit id from the IMSI prefix and replaces the first result.
 * Any exception is traced and rethrown.
 */
using System;
using System.Collections.Generic;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.Core.Internals.MobileCore
{
  internal static class OpcoIdCorrector
  {
    internal static string CorrectLongerOpCos(string homeOperatorId, string imsi)
    {
      // The tracer scope records both inputs and the caller, and is disposed on return or rethrow.
      using (Tracer tracer = new Tracer(string.Format("HomeOpId={0} IMSI={1} called from {2}", homeOperatorId, imsi, Galrotro.Common.StackHandler.GetCaller())))
      {
        try
        {
          string operatorId = homeOperatorId;
          if (OpcoIdCorrector.IsDonorOpco(tracer, homeOperatorId))
          {
            // int.Parse throws on a non-numeric id; the exception reaches the catch below and is
            // rethrown.
            operatorId = Opcos.List.ReadOpcoEntry(int.Parse(homeOperatorId)).CorrectOpcoId(imsi);
            tracer.WriteTraceLine("Donor Opco Id={0} detected", new object[1]
            {
              operatorId
            });
          }
          // Runs after the donor check and replaces its result, so a 40575 id always ends up with
          // the prefix-based answer. A null homeOperatorId throws here and is rethrown.
          if (homeOperatorId.StartsWith("40575", StringComparison.Ordinal))
          {
            operatorId = OpcoIdCorrector.CorrectIndianOpCos(tracer, homeOperatorId, imsi);
            tracer.WriteTraceLine("Indian Opco Id={0} detected", new object[1]
            {
              operatorId
            });
          }
          return operatorId;
        }
        catch (Exception ex)
        {
          tracer.WriteErrorLine(ex);
          throw;
        }
      }
    }

    /// <summary>
    /// Compares the IMSI against six prefixes in turn and returns the first match. An IMSI starting
    /// "405753" gives "405753"; an IMSI matching none of them returns homeOpId unchanged.
    /// </summary>
    private static string CorrectIndianOpCos(Tracer tracer, string homeOpId, string imsi)
    {
      if (imsi.StartsWith("405751", StringComparison.Ordinal))
      {
        tracer.WriteTraceLine("Galrotro India 405751");
        return "405751";
      }
      if (imsi.StartsWith("405752", StringComparison.Ordinal))
      {
        tracer.WriteTraceLine("Galrotro India 405752");
        return "405752";
      }
      if (imsi.StartsWith("405753", StringComparison.Ordinal))
      {
        tracer.WriteTraceLine("MELVOTIX India Orissa 405753");
        return "405753";
      }
      if (imsi.StartsWith("405754", StringComparison.Ordinal))
      {
        tracer.WriteTraceLine("Galrotro India 405754");
        return "405754";
      }
      if (imsi.StartsWith("405755", StringComparison.Ordinal))
      {
        tracer.WriteTraceLine("Galrotro India 405755");
        return "405755";
      }
      if (!imsi.StartsWith("405756", StringComparison.Ordinal))
        return homeOpId;
      tracer.WriteTraceLine("Galrotro India 405756");
      return "405756";
    }

    /// <summary>
    /// The first entry whose CcMnc text equals operatorId decides the answer: true only when its
    /// RcvrOpcos is non-null. If no entry matches, the result is false.
    /// </summary>
    private static bool IsDonorOpco(Tracer tracer, string operatorId)
    {
      List<OpcoEntry> opcoEntries = Opcos.List.OpcoEntries;
      foreach (OpcoEntry opcoEntry in opcoEntries)
      {
        if (opcoEntry != null && opcoEntry.CcMnc.ToString() == operatorId)
        {
          if (opcoEntry.RcvrOpcos != null)
          {
            tracer.WriteTraceLine(operatorId + " found opco in list (RcvrOpcos!)");
            return true;
          }
          tracer.WriteTraceLine(operatorId + " found opco in list");
          return false;
        }
      }
      tracer.WriteTraceLine(operatorId + " found opco in list");
      return false;
    }
  }
}
