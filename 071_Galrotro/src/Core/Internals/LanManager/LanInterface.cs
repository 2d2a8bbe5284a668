using System;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;

namespace Galrotro.Core.Internals.LanManager
{
	/// <summary>
	/// Represents a LAN interface on the computer. This can be a Network interface card for LAN or Wlan Card
	/// (i.e Ethernet LAN or WLAN)
	/// </summary>
	internal class LanInterface : ILanInterface, IInterface
	{
		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name"></param>
		/// <param name="uniqueId">Unique ID of the interface on computer</param>
		/// <param name="index"></param>
		internal LanInterface(string name, Guid uniqueId, long index)
		{
			Name = name;
			IsValidObject = true;
			UniqueId = uniqueId;
			Index = index;
		}

		#endregion

		#region Properties

		public string Name { get; private set; }
		public bool IsValidObject { get; private set; }

		/// <summary>
		/// Index of the Wlan interface 
		/// </summary>
		public long Index { get; private set; }

		/// <summary>
		/// Unique Id of the Interface on computer
		/// </summary>
		internal Guid UniqueId { get; private set; }

		#endregion

		#region Methods

		/// <summary>
		/// Marks a wrapper as stale while other holders may still keep a reference to it.
		/// </summary>
		internal void InvalidateObject()
		{
			IsValidObject = false;
		}

		#endregion
	}
}
