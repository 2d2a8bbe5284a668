/*
 * Holds the Pin value and the SavePin and PinGiven flags as plain auto-properties with no checks.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
	internal class PinRequiredResult : IPinRequiredResult
	{
		public PinRequiredResult() { }

		#region IPinRequiredResult Members

		public string Pin { get; set; }
		public bool SavePin { get; set; }

		public bool PinGiven { get; set; }
		#endregion
	}
}
