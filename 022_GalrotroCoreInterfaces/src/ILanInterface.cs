/*
 * A LAN interface that adds a numeric index to the shared interface members.
 */
namespace Galrotro.Core.Interfaces
{
	using Galrotro.Core.Contracts;

	internal interface ILanInterface : IInterface
	{
		long Index { get; }
	}
}
