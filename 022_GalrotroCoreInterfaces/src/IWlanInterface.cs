/*
 * A WLAN interface that adds a GUID identity and a numeric index.
 */
namespace Galrotro.Core.Interfaces
{
	using System;
	using Galrotro.Core.Contracts;

	internal interface IWlanInterface : IInterface
	{
		Guid UniqueId { get; }
		long Index { get; }
	}
}
