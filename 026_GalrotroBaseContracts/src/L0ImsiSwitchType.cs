namespace Galrotro.Base.Contracts
{
	/// <summary>
	/// Defines the type of IMSI Switch interfaces that are currently supported.
	/// The more generic version are missing here since we dont predefine types obtained remotely.
	/// </summary>
	public enum L0ImsiSwitchType
	{
		/// <summary>
		/// Unknown is value 0, so a default or unset field reads as no supported switch interface.
		/// </summary>
		Unknown,
		Galvorio001,
		Zte3G
	}
}
