using System;
using System.Diagnostics;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.LogEngine;
using IConnection = Galrotro.Core.Interfaces.IConnection;
using ILanInterface = Galrotro.Core.Interfaces.ILanInterface;

namespace Galrotro.Core.Internals.ServiceManager
{
	/// <summary>
	/// Lan session.
	/// </summary>
	internal class LanSession : Session, ILanSession
	{
		#region "Constructor"
		/// <summary>
		/// Creates new lan session.
		/// </summary>
		/// <param name="parent"><see cref="SessionManager"/> object.</param>
		/// <param name="name">Session name.</param>
		/// <param name="connection"><see cref="Connection"/> object.</param>
		internal LanSession(SessionManager parent, string name, IConnection connection)
			: base(parent, "Lan", name, connection)
		{
			// Null or empty name and null connection are logged as placeholder text, so the
			// message is built without throwing on missing arguments.
			BusinessLogicLogger.LogMessage(
				TraceLevel.Info,
				"LanSession name=" +
				(!string.IsNullOrEmpty(name) ? name : "NullOrEmpty") +
				" connection=" +
				(connection != null ? connection.ToString() : "null"));
		}
		#endregion

		#region "Properties"
		/// <summary>
		/// Gets current lan interface adapter index.
		/// </summary>
		internal override UInt32 AdapterIndex
		{
			get
			{
				ILanInterface currentInterface = this.parent.lanManager.GetCurrentInterface();

				// No current LAN interface yields index 0; callers must treat 0 as "no adapter"
				// rather than a real index.
				if (currentInterface == null)
				{
					return 0;
				}
				// The interface index is cast to uint; a negative index would wrap to a large
				// value.
				return ((uint)currentInterface.Index);
			}
		}
		#endregion
	}
}
