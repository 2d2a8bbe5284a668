/*
 * Loads a numbered conflict handler assembly from the application's base folder and calls
 * Deactivate or Reactivate on the first type in it that implements IConflictHandler. Both public
 * methods share LoadConflictHandler and return false, passing its message through, when no handler
 * could be made.
 */
using System;
using System.Reflection;
using Galrotro.Common;


namespace Galrotro.NtServiceCore
{
	internal class ConflictHandler : MarshalByRefObject
	{
		private const string iConflictHandlerName = "IConflictHandler";

		public bool Deactivate(ushort id, out string message)
		{
			var conflictHandler = LoadConflictHandler(id, out message);
			if (conflictHandler == null)
			{
				return false;
			}

			conflictHandler.Deactivate();
			return true;
		}

		public bool Reactivate(ushort id, out string message)
		{
			var conflictHandler = LoadConflictHandler(id, out message);
			if (conflictHandler == null)
			{
				return false;
			}

			conflictHandler.Reactivate();
			return true;
		}

		/// <summary>
		/// Takes the first type, in GetTypes order, whose interfaces include one named
		/// IConflictHandler. The message is null on success, "GetInterface" when no type matches,
		/// or the exception text when loading, type listing or construction throws.
		/// </summary>
		private static IConflictHandler LoadConflictHandler(ushort id, out string message)
		{
			// The id is part of the file name, e.g. id 7 gives Galrotro.ConflictHandler7.dll;
			// BaseDirectory is assumed to end with a separator here.
			var path = string.Format("{0}Galrotro.ConflictHandler{1}.dll",
				AppDomain.CurrentDomain.BaseDirectory, id);

			try
			{
				var assembly = Assembly.LoadFile(path);
				var types = assembly.GetTypes();
				foreach (var type in types)
				{
					if (type.GetInterface(iConflictHandlerName) != null)
					{
						message = null;
						return (IConflictHandler)Activator.CreateInstance(type);
					}
				}
				message = "GetInterface";
				return null;
			}
			catch (Exception e)
			{
				message = e.ToString();
				return null;
			}
		}
	}
}
