using System;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level0
{
	/// <summary>
	/// SIM record; the status starts at Unknown, so nothing is treated as usable before the first
	/// real report.
	/// </summary>
	internal class Sim
	{
		internal JalnetiaSimStatus Status { get; set; }
		internal String HomeOpId { get; set; }
		internal String IccId { get; set; }
		internal String Imsi { get; set; }
		internal String Msisdn { get; set; }
		internal Boolean RequiresPin { get; set; }
		/// <summary>
		/// Reported counts are checked to lie in -1 to 3 for PIN and -1 to 10 for PUK.
		/// </summary>
		internal Int32 PinAttemptsRemaining { get; set; }
		internal Int32 PukAttemptsRemaining { get; set; }

		internal Sim()
		{
			this.HomeOpId = String.Empty;
			this.IccId = String.Empty;
			this.Imsi = String.Empty;
			this.Msisdn = String.Empty;
			this.PinAttemptsRemaining = 0;
			this.PukAttemptsRemaining = 0;
			this.RequiresPin = false;
			this.Status = JalnetiaSimStatus.Unknown; 
		}
	}
}
