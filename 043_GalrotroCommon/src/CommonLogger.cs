using System;

using Galrotro.LogEngine;

namespace Galrotro.Common
{
	/// <summary>
	/// Logging front for this library: all classes of Galrotro.Common write through the
	/// known Common logger.
	/// </summary>
	internal static class CommonLogger
	{
		#region Properties
		/// <summary>
		/// The Common logger; fetched once, on first use of this class.
		/// </summary>
		internal static Logger CL
		{
			get
			{
				return logger;
			}
		}
		#endregion

		#region Private variables
		/// <summary>
		/// The known logger of this library.
		/// </summary>
		private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Common);
		#endregion
	}
}
