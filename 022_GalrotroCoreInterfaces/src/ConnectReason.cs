/*
 * Reasons a connection was made, which can be combined as bits; All (0xFF) covers every defined
 * bit, and automatic and UserDialog are aliases of ByABC and ByUser.
 */
namespace Galrotro.Core.Interfaces
{
	using System;
	using Galrotro.Core.Contracts;
	using Galrotro.Base.Contracts;
	using Galrotro.Data;


	[Flags]
	internal enum ConnectReason
	{
		UnknownCause = 0x00,
		ByUser = 0x01,
		ByABC = 0x02,
		NotByMisalia = 0x04,
		AbcCheckConnectivity = 0x08,
		All = 0xFF,

		// Names the core uses
		automatic = ByABC,
		UserDialogForRestOrOffline_2 = 0x10,
		UserDialog = ByUser,
	}
}
