using System;

namespace Galrotro.Api
{
	/// <summary>
	/// An event containing data from the device.
	/// </summary>
	[Serializable]
	public sealed class CallbackEventArgs : EventArgs
	{
		/// <summary>
		/// Backing field for the Key property.
		/// </summary>
		private string key;
		
		/// <summary>
		/// Backing field for the Parameter property.
		/// </summary>
		private string parameter;

		/// <summary>
		/// Gets or sets the key of the event.
		/// </summary>
		public string Key
		{
			get
			{
				return key;
			}

			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("value");
				}

				key = value;
			}
		}

		/// <summary>
		/// Gets or sets the parameter (value) of this event. The value is always passed as a string.
		/// </summary>
		public string Parameter
		{
			get
			{
				return parameter;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				parameter = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CallbackEventArgs"/> class.
		/// </summary>
		public CallbackEventArgs()
		{
			// Starting both fields at empty keeps ToString free of nulls, though this key would be
			// refused by the Key setter.
			key = string.Empty;
			parameter = string.Empty;
		}

		/// <summary>
		/// Creates an instance of the <see cref="CallbackEventArgs"/> class.
		/// </summary>
		/// <param name="key">The event key (name).</param>
		/// <param name="parameter">The event parameter (the value).</param>
		public CallbackEventArgs(string key, string parameter)
		{
			// Null and "" both raise ArgumentNullException, so a caller cannot pass an empty key
			// here; the key setter applies the same rule.
			if (string.IsNullOrEmpty(key))
			{
				throw new ArgumentNullException("key");
			}

			// Unlike the key, an empty parameter is accepted; only null is rejected.
			if (parameter == null)
			{
				throw new ArgumentNullException("parameter");
			}

			this.key = key;
			this.parameter = parameter;
		}

		/// <summary>
		/// Returns a string representation of this instance.
		/// </summary>
		/// <returns>A string on the form "key=parameter".</returns>
		public override string ToString()
		{
			// No escaping is done, so a key or parameter containing '=' gives an ambiguous result,
			// e.g. "a=b" and "c" print as "a=b=c".
			return key + "=" + parameter;
		}
	}
}
