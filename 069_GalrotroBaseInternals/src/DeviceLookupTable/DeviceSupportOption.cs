using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.DeviceLookupTable
{
	/// <summary>
	/// Implementation of IL0DeviceSupportOption: the library that can drive a device and the
	/// preconditions under which it does.
	/// </summary>
	internal class DeviceSupportOption : IL0DeviceSupportOption
	{
		private readonly List<DeviceSupportOptionPrecondition> preconditions;

		/// <summary>
		/// Gets the name of the library.
		/// </summary>
		public string LibraryName { get; private set; }

		/// <summary>
		/// Copies independent clones of the preconditions to the given list after clearing it.
		/// </summary>
		public void GetPreconditions(IList<IL0DeviceSupportOptionPrecondition> preconditions)
		{
			if (preconditions == null)
			{
				throw new ArgumentNullException("preconditions");
			}
			preconditions.Clear();
			foreach (DeviceSupportOptionPrecondition precondition in this.preconditions)
			{
				preconditions.Add(precondition.Clone());
			}
		}

		internal void AddPrecondition(DeviceSupportOptionPrecondition precondition)
		{
			this.preconditions.Add(precondition);
		}

		internal DeviceSupportOption(string libraryName)
		{
			this.LibraryName = libraryName;
			this.preconditions = new List<DeviceSupportOptionPrecondition>();
		}
	}
}
