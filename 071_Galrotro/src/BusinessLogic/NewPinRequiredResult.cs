/*
 * Carries a PUK together with a new PIN and a flag telling whether a PIN was supplied.
 */
namespace Galrotro.BusinessLogic
{
	using Galrotro.Core.Contracts;

	internal class NewPinRequiredResult : INewPinRequiredResult
	{
		public NewPinRequiredResult(string puk)
		{
			Puk = puk;
		}

		public string Puk { get; set; }
		public string Pin { get; set; }

		public bool PinGiven { get; set; }
	}
}
