/*
 * Holds a latitude, longitude and accuracy found from cell data, with the type fixed to Cell by
 * the constructor.
 */
using System;
using Galrotro.MisaliaApi.Contracts;

namespace Galrotro.MisaliaApi {
    internal class CellPositionData : IPositionData {

        internal CellPositionData() {
            Type = PositionDataType.Cell;
        }

        /// <summary>
        /// Compares all four properties, the doubles by exact equality.
        /// </summary>
        internal bool Equals(CellPositionData obj) {
            return this.Accuracy == obj.Accuracy && Latitude == obj.Latitude
                && Longitude == obj.Longitude && Type == obj.Type;
        }

        public double Latitude {
            get;
            internal set;
        }

        public double Longitude {
            get;
            internal set;
        }

        public double Accuracy {
            get;
            internal set;
        }

        public PositionDataType Type {
            get;
            internal set;
        }
    }
}
