/*
 * Holds the Puk value and the PukGiven flag as plain auto-properties with no checks.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
	internal class PukRequiredResult : IPukRequiredResult
	{
		public PukRequiredResult() { }

		#region IPukRequiredResult Members

		public string Puk
		{
			get;
			set;
		}

		public bool PukGiven
		{
			get;
			set;
		}
		#endregion
	}
}
