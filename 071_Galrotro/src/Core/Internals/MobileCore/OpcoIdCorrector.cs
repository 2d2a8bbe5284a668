/*
 * Maps a home operator id to a more specific one using the subscriber IMSI. CorrectLongerOpCos
 * first asks IsDonorOpco whether the id matches an operator-list entry that has receiver
 * operators, and if so lets that entry derive the id from the IMSI. Then, for ids starting with
 * "40575", CorrectIndianOpCos picks a six-digit id from the IMSI prefix. Both steps read the
 * shared operator list, and any failure is traced and rethrown.
 */
using System;
using System.Collections.Generic;
using Galrotro.Common;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.Core.Internals.MobileCore
{
    internal static class OpcoIdCorrector
    {
        internal static string CorrectLongerOpCos(string homeOperatorId, string imsi)
        {
            using (var tracer = new Tracer(string.Format("HomeOpId={0} IMSI={1} called from {2}",
                homeOperatorId, imsi, StackHandler.GetCaller())))
            {
                try
                {
                    string correctedOpCo = homeOperatorId;
                    if (IsDonorOpco(tracer, homeOperatorId))
                    {
                        // The donor entry is looked up by the numeric value of the id, so
                        // homeOperatorId must parse as an int at this point.
                        correctedOpCo = Opcos.List.ReadOpcoEntry(int.Parse(homeOperatorId)).CorrectOpcoId(imsi);
                        tracer.WriteTraceLine("Donor Opco Id={0} detected", correctedOpCo);
                    }
                    // This tests the original homeOperatorId, not correctedOpCo, so when both
                    // branches match, this result replaces the donor correction.
                    if (homeOperatorId.StartsWith("40575"))
                    {
                        correctedOpCo = CorrectIndianOpCos(tracer, homeOperatorId, imsi);
                        tracer.WriteTraceLine("Indian Opco Id={0} detected", correctedOpCo);
                    }
                    return (correctedOpCo);
                }
                catch (Exception e)
                {
                    tracer.WriteErrorLine(e);
                    // Logging first and then using a bare throw keeps the original stack trace for
                    // callers.
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the IMSI's six-digit prefix when it is one of 405751 through 405756, checked in
        /// order. For example, IMSI "405754..." yields "405754", while any other IMSI keeps
        /// homeOpId.
        /// </summary>
        private static string CorrectIndianOpCos(Tracer tracer, string homeOpId, string imsi)
        {
            if (imsi.StartsWith("405751"))
            {
                tracer.WriteTraceLine("Galrotro India 405751");
                return ("405751");
            }
            if (imsi.StartsWith("405752"))
            {
                tracer.WriteTraceLine("Galrotro India 405752");
                return ("405752");
            }
            if (imsi.StartsWith("405753"))
            {
                tracer.WriteTraceLine("MELVOTIX India Orissa 405753");
                return ("405753");
            }
            if (imsi.StartsWith("405754"))
            {
                tracer.WriteTraceLine("Galrotro India 405754");
                return ("405754");
            }
            if (imsi.StartsWith("405755"))
            {
                tracer.WriteTraceLine("Galrotro India 405755");
                return ("405755");
            }
            if (imsi.StartsWith("405756"))
            {
                tracer.WriteTraceLine("Galrotro India 405756");
                return ("405756");
            }
            return homeOpId;
        }

        private static bool IsDonorOpco(Tracer tracer, string operatorId)
        {

            // Only the first entry whose CcMnc text equals operatorId decides the answer. Null
            // entries are skipped, and no match returns false.
            List<OpcoEntry> entries = Opcos.List.OpcoEntries;
            foreach (var opcoEntry in entries)
            {
                if (opcoEntry != null)
                {
                    if (opcoEntry.CcMnc.ToString() == operatorId)
                    {
                        // A non-null RcvrOpcos list is what marks the matched entry as a donor.
                        if (opcoEntry.RcvrOpcos != null)
                        {
                            tracer.WriteTraceLine(operatorId + " found opco in list (RcvrOpcos!)");
                            return true;
                        }
                        tracer.WriteTraceLine(operatorId + " found opco in list");
                        return false;
                    }
                }
            }
            tracer.WriteTraceLine(operatorId + " found opco in list");
            return false;
        }
    }
}
