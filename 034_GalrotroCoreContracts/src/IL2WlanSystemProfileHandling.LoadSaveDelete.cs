/*
 * Loads, saves and deletes system profiles by name, each returning a bool, and exposes two handler
 * slots for processing start and finish.
 */
using System;

namespace Galrotro.Core.Contracts
{
	public interface IL2WlanSystemProfileHandling
	{
		#region events

		/// <summary>
		/// These are plain EventHandler properties, not events: assigning replaces the stored
		/// delegate, while += still combines through get and set.
		/// </summary>
		EventHandler ProcessingStarted { get; set; }

		EventHandler ProcessingFinished { get; set; }

		#endregion

		#region methods

		bool DeleteSystemProfile(string profileName);

		bool Load(string profileName, out IL2WlanSystemProfile systemProfile, out bool supported);

		bool Save(IL2WlanSystemProfile systemProfile, bool profileShouldBeUpdated);

		#endregion
	}
}
