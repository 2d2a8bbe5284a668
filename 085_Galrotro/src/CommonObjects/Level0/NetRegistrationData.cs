/*
 * Cell registration identifiers, all kept as strings that start empty rather than null; Network
 * builds on this type.
 */
using System;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level0
{
	internal class NetRegistrationData : IJalnetiaNetRegistrationData
	{
		public String UtranId { get; set; }
		public String CellId { get; set; }
		public String RncId { get; set; }
		public String Lac { get; set; }
		
		internal NetRegistrationData()
		{
			this.CellId = String.Empty;
			this.Lac = String.Empty;
			this.RncId = String.Empty;
			this.UtranId = String.Empty;
		}
	}
}
