/*
 * Loads Galrotro.MbbManagement.dll and forwards a PIN unblock request to an IMbbDirect instance
 * from it. UnblockPin returns false with result -1 and the load message when no instance could be
 * made; otherwise it returns true, and result holds PinUnblock's return value.
 */
using System;
using System.Reflection;
using Galrotro.Common;


namespace Galrotro.NtServiceCore
{
	internal class MbbDirect : MarshalByRefObject
	{
		private const string IMbbDirectName = "IMbbDirect";

		public bool UnblockPin(string puk, string pinNew, string deviceIdent,
			MbbDeviceIdentMeaning meaning, out long result, out string message)
		{
			var mbbDirect = LoadMbbDirect(out message);
			if (mbbDirect == null)
			{
				result = -1;
				return false;
			}

			result = mbbDirect.PinUnblock(puk, pinNew, deviceIdent, meaning);
			return true;
		}

		/// <summary>
		/// Loads Galrotro.MbbManagement.dll from the application folder and instantiates the first
		/// type implementing IMbbDirect.
		/// </summary>
		private static IMbbDirect LoadMbbDirect(out string message)
		{
			var currDir = AppDomain.CurrentDomain.BaseDirectory;
			// A backslash is added only when the base folder lacks one, so this step never doubles
			// the separator before the file name.
			var isSlash = currDir.EndsWith("\\");
			var slash = string.Empty;
			if (!isSlash)
			{
				slash = "\\";
			}
			var path = string.Format("{0}{1}Galrotro.MbbManagement.dll", currDir, slash);

			try
			{
				var assembly = Assembly.LoadFile(path);
				var types = assembly.GetTypes();
				foreach (var type in types)
				{
					// Matching is by interface name only, so any interface named IMbbDirect
					// qualifies.
					if (type.GetInterface(IMbbDirectName) != null)
					{
						message = null;
						return (IMbbDirect)Activator.CreateInstance(type);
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
