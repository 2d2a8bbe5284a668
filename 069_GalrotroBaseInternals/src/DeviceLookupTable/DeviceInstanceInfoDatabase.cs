namespace Galrotro.Base.Internals.DeviceLookupTable
{
	/// <summary>
	/// Abstract class describing the problem of reading a database
	/// of devices.
	/// </summary>
	internal abstract class DeviceInstanceInfoDatabase
	{
		/// <summary>
		/// Subclasses decide how elements are stored; this base only fixes the add and lookup
		/// contract.
		/// </summary>
		protected DeviceInstanceInfoDatabase()
		{
		}

		/// <summary>
		/// Adds an element from the .inf file to the list with the template format.
		/// The word template has been used becaused this method performs a clone operation.
		/// </summary>
		/// <param name="template">Template of the object.</param>
		/// <param name="id">Universally unique identification.</param>
		internal abstract void AddElement(DeviceInstanceInfo template, string id);

		/// <summary>
		/// Adds an element from the .inf file to the list with the template format.
		/// The word template has been used becaused this method performs a clone operation.
		/// </summary>
		/// <param name="template">Template of the object.</param>
		/// <param name="id">Universally unique identification.</param>
		/// <param name="reference">Instance reference, that should be placed in a IL0DeviceExtraInformation object.</param>
		/// <param name="special">Unique address to the place in the lookup table where the exception rule is located.</param>
		internal abstract void AddElement(DeviceInstanceInfo template, string id, string reference, string special);
		
		/// <summary>
		/// Method used to obtain a copy of the specified element contained in the list.
		/// </summary>
		/// <param name="id">Universally unique identification of the element.</param>
		/// <param name="instanceClass">Device class of the element.</param>
		/// <param name="instanceService">Device service of the element.</param>
		/// <returns>A copy of the desired element or null if not found.</returns>
		internal abstract DeviceInstanceInfo GetElement(string id, string instanceClass, string instanceService);
	}
}
