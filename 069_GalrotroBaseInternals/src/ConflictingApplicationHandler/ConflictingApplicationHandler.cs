/*
 * Loads, serializes and parses lists of conflicting applications through one shared handler
 * instance. Callers get the instance from GetObject, then read a block from a file with
 * LoadApplications, turn a block into text with ConvertToString, or fill a list they supply from
 * text with ConvertFromString. These methods throw on null arguments, but they log any other
 * failure and return false, so callers must check the result instead of catching exceptions. The
 * logging helpers all write through one static logger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Galrotro.Base.Contracts;
using Galrotro.Base.Interfaces;
using IConflictingApplicationHandler = Galrotro.Base.Interfaces.IConflictingApplicationHandler;
using Galrotro.LogEngine;

namespace Galrotro.Base.Internals.ConflictingApplicationHandler
{
	internal class ConflictingApplicationHandler : IConflictingApplicationHandler, IL0ConflictingApplicationHandlerInService
	{
		private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.ConflictManager, "CONFLICT");
		static readonly object singletonLock = new object();
		static ConflictingApplicationHandler singleton = null;

		protected ConflictingApplicationHandler()
		{
			LogMessage(TraceLevel.Info, "module created");
		}

		/// <summary>
		/// The lock lets only one instance be created even when the first calls run at the same
		/// time, and every later call returns that same object.
		/// </summary>
		public static ConflictingApplicationHandler GetObject()
		{
			lock (singletonLock)
			{
				if (singleton == null)
				{
					singleton = new ConflictingApplicationHandler();
				}

				return singleton;
			}
		}

		public bool LoadApplications(
			string filename,
			out IL0ConflictingApplicationBlock applicationBlock)
		{
			if (filename == null)
				throw new ArgumentNullException("filename");

			// applicationBlock is set to null before the try, so the out value is assigned on
			// every return path, including a missing file and a caught exception.
			applicationBlock = null;
			try
			{
				if (!File.Exists(filename))
				{
					LogMessage(TraceLevel.Error, "file does not exist ({0})", filename);
					return false;
				}

				ConflictingApplicationBlockSerializer serializer = new ConflictingApplicationBlockSerializer();
				using (StreamReader reader = new StreamReader(filename))
				{
					// The "as" cast gives null when the deserialized object is not a
					// ConflictingApplicationBlock, and the check below turns that into a false
					// return.
					applicationBlock = serializer.Deserialize(reader) as ConflictingApplicationBlock;
				}

				if (applicationBlock == null)
				{
					LogMessage(TraceLevel.Error, "conflicting applications are not loaded");
					return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				LogException(ex);
				return false;
			}
		}

		public bool ConvertToString(
			IL0ConflictingApplicationBlock applicationBlock,
			out string serialized)
		{
			serialized = null;

			if (applicationBlock == null)
				throw new ArgumentNullException("applicationBlock");

			try
			{
				ConflictingApplicationBlockSerializer serializer = new ConflictingApplicationBlockSerializer();
				// The serializer gets a ConflictingApplicationBlock built from the incoming
				// interface value, not the interface value itself.
				ConflictingApplicationBlock block = new ConflictingApplicationBlock(applicationBlock);

				using (StringWriter writer = new StringWriter())
				{
					serializer.Serialize(writer, block);
					serialized = writer.ToString();
				}

				if (serialized == null)
				{
					LogMessage(TraceLevel.Error, "ConvertToString: application block has wrong format");
					return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				LogException(ex);
				return false;
			}
		}

		public bool ConvertFromString(
			string serialized,
			IList<IL0ConflictingApplicationInfo> applications)
		{
			if (serialized == null)
				throw new ArgumentNullException("serialized");

			if (applications == null)
				throw new ArgumentNullException("applications");

			try
			{
				// The list is cleared first, so its old contents are lost even when parsing then
				// fails and false is returned.
				applications.Clear();
				ConflictingApplicationBlockSerializer serializer = new ConflictingApplicationBlockSerializer();
				ConflictingApplicationBlock block = null;
				using (StringReader reader = new StringReader(serialized))
				{
					block = serializer.Deserialize(reader) as ConflictingApplicationBlock;
				}

				if (block == null)
				{
					LogMessage(TraceLevel.Error, "application block has wrong format: {0}", serialized);
					return false;
				}
				// A block with no Applications counts as success and leaves the list empty.
				if (block.Applications == null)
					return true;

				foreach (ConflictingApplication app in block.Applications)
				{
                    applications.Add(app);
				}

				return true;
			}
			catch (Exception ex)
			{
				LogException(ex);
				return false;
			}
		}

		internal static void LogMessage(TraceLevel level, string lyric)
		{
		    // The (object) cast picks the Log overload that takes an object, not the one that
		    // takes a format string and arguments.
		    logger.Log(level, (object)lyric);
		}

		internal static void LogMessage(TraceLevel level, string lyric, params object[] args)
		{
		    logger.Log(level, lyric, args);
		}

		internal static void LogException(Exception ex)
		{
		    logger.Log(TraceLevel.Error, (object)ex);
		}
	}
}
