using System;

using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;

namespace Galrotro.BusinessLogic
{
	#region WlanInterface
	/// <summary>
	/// Represents a psuedo device.
	/// </summary>
	internal class WlanInterface : IWlanInterface
	{
		private readonly SessionManager parent;
		private readonly string name;
		private bool isValidObject;
		private readonly Guid uniqueId;
		private bool isDefault;

		#region IWlanInterface interface

		/// <summary>
		/// Gets the interface's name.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// Determines whether the instance is valid.
		/// </summary>
		public bool IsValidObject
		{
			get
			{
				return isValidObject;
			}
		}

		/// <summary>
		/// Gets the interface's unique ID.
		/// </summary>
		public Guid UniqueId
		{
			get
			{
				return uniqueId;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the interface is the default one.
		/// </summary>
		public bool IsDefault
		{
			get
			{
				return isDefault;
			}
		}

		/// <summary>
		/// Gets a value indicating whether it is enabled.
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Determines whether the specified interface is equal to the current object.
		/// </summary>
		/// <param name="interface">The interface to compare with the current object.</param>
		public bool Equals(IInterface @interface)
		{
			if (@interface == null)
			{
				// Unlike object.Equals, a null argument throws instead of returning false.
				throw new ArgumentNullException();
			}

			// If both objects reference the same parentObject, return true.
			if (base.Equals(@interface))
			{
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Sets the interface as the default.
		/// </summary>
		public void SetAsDefault()
		{
			// Throws InvalidOperationException once InvalidateObject has been called.
			Validator();

            // The early return avoids asking the parent again when this instance already holds the
            // default flag.
            if (isDefault == true)
                return;
			
            parent.SetAsDefault(this);
		}

		/// <summary>
		/// Invalidates the interface's object.
		/// </summary>
		public void InvalidateObject()
		{
			isValidObject = false;
		}
		
		#endregion

		/// <summary>
		/// Only the flag is set here, with no validation and no call to the parent, so the session
		/// manager can update it while switching the default.
		/// </summary>
		internal void SetIsDefault(bool isDefault)
		{
			this.isDefault = isDefault;
		}

		private void Validator()
		{
			if (!isValidObject)
			{
				throw new InvalidOperationException();
			}
		}

		internal WlanInterface(SessionManager parent, string name, Guid uniqueId, bool isDefault)
		{
			this.parent = parent;
			this.name = name;
			this.isValidObject = true;
			this.uniqueId = uniqueId;
			this.isDefault = isDefault;
		}
	}

	#endregion
}
