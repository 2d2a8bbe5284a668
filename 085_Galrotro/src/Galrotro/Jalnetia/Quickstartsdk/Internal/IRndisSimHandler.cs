namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
	/// <summary> Defines RNDIS SIM card and identity checking operations.
	/// </summary>
	/// <remarks>
	/// See QuickStart documentation: RNDIS Command Set, Chapter 6.2 SIM.
	/// </remarks>
	interface IRndisSimHandler
	{
		/// <summary>
		/// Write-only; an implementation may ignore it.
		/// </summary>
		string Token{set;}
		bool ExecutePinOperation( PinOperationType op, string currentPin, string newPin, string puk );
		QsSimData GetSimData();
		/// <summary>
		/// Waits for the result of the operation just sent; call it after ExecutePinOperation.
		/// </summary>
		void WaitingForResultExecutingOperation(PinOperationType op);
	}
}
