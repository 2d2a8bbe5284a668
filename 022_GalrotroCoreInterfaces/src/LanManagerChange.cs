/*
 * Flags for LAN connection arrival (1) and removal (2); the two combine to 3.
 */
namespace Galrotro.Core.Interfaces
{
	using System;


	[Flags]
	internal enum LanManagerChange
	{
		LanConnectionArrival = 1,
		LanConnectionRemoval = 2,
	}
}
