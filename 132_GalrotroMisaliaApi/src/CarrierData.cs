/*
 * Tracks the current carrier ID, location area code and cell ID, and derives country and network
 * codes from the carrier ID. Each call to Set compares the new values with the stored ones and,
 * using the previous validity, picks the action the caller reads through Action.
 */
using System;

namespace Galrotro.MisaliaApi {
    internal class CarrierData {

        internal CarrierData() {
        }

        /// <summary>
        /// Copies every field, so the copy stays fixed while the original keeps changing through
        /// Set.
        /// </summary>
        internal CarrierData(CarrierData that) {
            lac = that.lac;
            cellId = that.cellId;
            mcc = that.mcc;
            mnc = that.mnc;
            carrierID = that.carrierID;
            valid = that.valid;
            action = that.action;
        }

        /// <summary>
        /// Matches on carrier ID, cell ID and LAC only; MCC and MNC follow from the carrier ID, and
        /// validity and action are ignored.
        /// </summary>
        internal bool Equals(CarrierData obj) {
            return carrierID == obj.carrierID && cellId.Equals(obj.cellId) && lac.Equals(obj.lac);
        }

        /// <summary>
        /// The data counts as set only when the carrier ID is nonzero, the LAC is non-empty and the
        /// cell ID is neither empty nor "0".
        /// </summary>
        internal void Set(int carrierID, string lac, string cellId) {
            bool changed = false;
            bool set = true;

            if (this.carrierID != carrierID) {
                Location.Log("CarrierData.set: Carrier changed:{0,5} -> {1,5}", this.carrierID, carrierID);
                GenerateMccMnc(carrierID, out mcc, out mnc);
                this.carrierID = carrierID;
                changed = true;
            }
            set = set && (this.carrierID != 0);

            if (this.lac != lac) {
                Location.Log("CarrierData: LAC changed:    {0,5} -> {1,5}", this.lac, lac);
                this.lac = lac;
                changed = true;
            }
            set = set && (!String.IsNullOrEmpty(this.lac));

            if (this.cellId != cellId) {
                Location.Log("CarrierData: CellId changed: {0,5} -> {1,5}", this.cellId, cellId);
                this.cellId = cellId;
                changed = true;
            }
            set = set && (!String.IsNullOrEmpty(this.cellId) && this.cellId != "0");

            // After valid data, a set update gives Evaluate if anything changed, else NoChange,
            // and an unset update gives NoPosition; after invalid data, a set update gives
            // Evaluate even when nothing changed. Example: Set(0, "", "") on valid data gives
            // NoPosition, and repeating it gives NoChange.
            if (this.valid) {
                if (set) {
                    if (changed)
                        action = CarrierDataAction.Evaluate;
                    else
                        action = CarrierDataAction.NoChange;
                }
                else
                    action = CarrierDataAction.NoPosition;
            }
            else {
                if (set) 
                    action = CarrierDataAction.Evaluate;
                else
                    action = CarrierDataAction.NoChange;
            }
            
            // Stored only after the action is chosen, because that choice reads the previous
            // validity.
            valid = set;

            if (changed)
                Location.Log("CarrierData.Set data valid={0}, changed={1}, action={2}", set, changed, action);
        }

        internal string Lac {
            get { return lac; }
        }

         internal string CellId {
            get { return cellId; }
        }

        internal string Mcc {
            get { return mcc; }
        }

        internal string Mnc {
            get { return mnc; }
        }

        internal CarrierDataAction Action {
            get { return action; }
        }

        /// <summary>
        /// Splits the decimal carrier ID: 26202 gives MCC "262" and MNC "02", 262 gives MCC "262"
        /// with an empty MNC, and fewer than three digits leaves both empty.
        /// </summary>
        private static void GenerateMccMnc(int carrierId, out string mcc, out string mnc) {
            mcc = mnc = String.Empty;
            string tmp = carrierId.ToString();
            if (tmp.Length >= 3) {
                mcc = tmp.Substring(0, 3);
                if (tmp.Length > 3)
                    mnc = tmp.Substring(3);
            }
        }

        private int carrierID;
        private string lac = String.Empty;
        private string cellId = String.Empty;
        private string mcc = String.Empty;
        private string mnc = String.Empty;
        private bool valid;
        CarrierDataAction action;
    }
}
