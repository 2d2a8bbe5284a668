/*
 * Maps a home operator id plus an IMSI to a corrected operator id, served from a lazily created
 * singleton. CorrectLongerOpCos first asks IsDonorOpco whether the id matches an entry in
 * Opcos.List that has receiver opcos; if so, that entry corrects the id from the IMSI. It then
 * overrides the result for ids with a fixed prefix through CorrectIndianOpCos. Errors are logged
 * and rethrown.
 */
using System;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.DeviceAccess.Interfaces;
using Galrotro.LogEngine;
using Galrotro.Platform;


namespace Galrotro.DeviceAccess.Internals.OpcoIdCorrector {

    internal class OpcoIdCorrector : IOpcoIdCorrector {
        private static OpcoIdCorrector singleton;
        private static readonly object singletonLock;

        
        static OpcoIdCorrector() {
            singleton = null;
            singletonLock = new object();
        }


        private OpcoIdCorrector() {
        }


        /// <summary>
        /// The lock makes the null check and the creation one step, so concurrent first callers all
        /// get the same instance.
        /// </summary>
        internal static OpcoIdCorrector GetObject() {
            lock(singletonLock) {
                if(singleton == null) {
                    singleton = new OpcoIdCorrector();
                }

                return singleton;
            }
        }


        public string CorrectLongerOpCos(string homeOpId, string imsi) {
            Tracer tracer = new Tracer(string.Format("HomeOpId={0} IMSI={1} called from {2}", homeOpId, imsi, StackHandler.GetCaller()));

            try {
                string resultOpId = homeOpId;

                if(this.IsDonorOpco(tracer, homeOpId)) {
                    // int.Parse throws FormatException on a non-numeric id, which the catch below
                    // logs and rethrows.
                    resultOpId = Opcos.List.ReadOpcoEntry(int.Parse(homeOpId)).CorrectOpcoId(imsi);
                    tracer.WriteTraceLine("Donor Opco Id={0} detected", resultOpId);
                }


                // This test reads homeOpId, not the donor result, so when it matches, its outcome
                // replaces any donor correction. For example, "40575" with an IMSI starting
                // "405753" gives "405753", and an IMSI matching none of the prefixes falls back to
                // homeOpId.
                if(homeOpId.StartsWith("40575")) {
                    resultOpId = CorrectIndianOpCos(tracer, homeOpId, imsi);
                    tracer.WriteTraceLine("Indian Opco Id={0} detected", resultOpId);
                }


                return resultOpId;
            } catch(Exception e) {
                tracer.WriteErrorLine(e);
                throw;
            } finally {
                tracer.Dispose();
            }
        }


        /// <summary>
        /// The first matching six-digit IMSI prefix wins and is returned as the id; any other IMSI
        /// leaves homeOpId unchanged.
        /// </summary>
        private string CorrectIndianOpCos(Tracer tracer, string homeOpId, string imsi) {
            if(imsi.StartsWith("405751")) {
                tracer.WriteTraceLine("Galrotro India 405751");
                return "405751";
            }

            if(imsi.StartsWith("405752")) {
                tracer.WriteTraceLine("Galrotro India 405752");
                return "405752";
            }

            if(imsi.StartsWith("405753")) {
                tracer.WriteTraceLine("VF India Orissa 405753");
                return "405753";
            }

            if(imsi.StartsWith("405754")) {
                tracer.WriteTraceLine("Galrotro India 405754");
                return "405754";
            }

            if(imsi.StartsWith("405755")) {
                tracer.WriteTraceLine("Galrotro India 405755");
                return "405755";
            }

            if(imsi.StartsWith("405756")) {
                tracer.WriteTraceLine("Galrotro India 405756");
                return "405756";
            }


            return homeOpId;
        }


        /// <summary>
        /// The first entry whose CcMnc text equals the id decides: a non-null RcvrOpcos gives true,
        /// otherwise false. An id with no matching entry also gives false.
        /// </summary>
        private bool IsDonorOpco(Tracer tracer, string operatorId) {
            foreach(OpcoEntry opco in Opcos.List.OpcoEntries) {
                if(opco.CcMnc.ToString() == operatorId) {
                    if(opco.RcvrOpcos != null) {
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
