using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Galrotro.Common
{
	/// <summary>
	/// Reads the call stack for log lines that say who called a method.
	/// </summary>
	public static class StackHandler
	{
		#region Membermethods
		/// <summary>
		/// Returns the caller of the method that calls GetCaller, as "Type.Method"
		/// (type name without namespace).
		/// </summary>
		/// <returns>
		/// "Type.Method" of the caller, or an empty string when the stack has no such frame
		/// </returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetCaller()
		{
			// Frame 0 is GetCaller, frame 1 the method asking, frame 2 its caller.
			StackFrame frame = new StackFrame(2, false);
			MethodBase method = frame.GetMethod();
			if (method == null)
			{
				return string.Empty;
			}

			Type type = method.DeclaringType;
			return (type == null) ? method.Name : type.Name + "." + method.Name;
		}
		#endregion
	}
}
