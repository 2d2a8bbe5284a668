using System;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level1
{
	/// <summary>
	/// This class describes a method that was called on an interface.
	/// </summary>
	internal class JalnetiaFunctionDescription : IJalnetiaFunctionDescription
	{
		#region IJalnetiaFunctionDescription Members

		/// <summary>
		/// Returns the type of the interface that is affected.
		/// </summary>
		/// <value>the type of the interface that is affected.</value>
		public Type InterfaceType { get; private set; }

		/// <summary>
		/// Returns the name of the method that was called.
		/// </summary>
		/// <value>the name of the method that was called.</value>
		public string MethodName { get; private set; }

		#endregion

		#region Constructors

		/// <summary>
		/// This constructor initializes all needed values.
		/// </summary>
		/// <param name="interfaceType">The type of the interface that is affected.</param>
		/// <param name="methodName">The method that was called.</param>
		internal JalnetiaFunctionDescription(Type interfaceType, string methodName)
		{
			// The values are stored as given, with no null check, so either one may be null.
			this.InterfaceType = interfaceType;
			this.MethodName = methodName;
		}

		#endregion
	}
}
