/*
 * Serializes and parses a conflict-manager notification as one comma-separated text line: a
 * one-letter code, then a list of short ids, one escaped file-name string, or nothing. ExportValue
 * and ImportValue share one table of which kind carries which payload: Started carries none,
 * Stopped carries the file names, and the three conflict kinds carry one or more ids. Either
 * method returns false on any mismatch, so a line ExportValue produces parses back to the same
 * Type and payload.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Galrotro.Base.Internals.ServiceProcessCommunication
{
	internal class ConflictManagerServiceNotification : BaseServiceMessage
	{
		private const char Comma = ',';
		/// <summary>
		/// Wire codes for the five kinds; each is one letter, so ImportValue matches the first
		/// field against them exactly.
		/// </summary>
		private const string Started = "S";
		private const string Stopped = "P";
		private const string ConflictsDeactivated = "D";
		private const string ConflictsIgnored = "I";
		private const string ConflictsFound = "F";

		private string fileNames;

		public enum NotificationType
		{
			Unknown = 0,
			Started,
			Stopped,
			ConflictsDeactivated,
			ConflictsIgnored,
			ConflictsFound
		}

		public NotificationType Type { get; private set; }
		public List<short> Ids { get; private set; }
		public string FileNames
		{
			get
			{
				return fileNames;
			}
		}

		protected override bool ExportValue(out string exported)
		{
			// An empty list counts as no ids, so a conflict kind built with an empty list fails
			// export instead of writing a bare code.
			bool expectIds = (Ids != null && Ids.Count > 0);
			bool expectFileNames = (fileNames != null);

			// Both flags start true and each case clears the ones its kind does not carry: Stopped
			// keeps only NameBasedType, the conflict kinds keep only IdBasedType.
			bool IdBasedType = true;
			bool NameBasedType = true;

			switch (Type)
			{
				case NotificationType.Started:
					IdBasedType = false;
					NameBasedType = false;
					exported = Started;
					break;
				case NotificationType.Stopped:
					IdBasedType = false;
					exported = Stopped;
					break;
				case NotificationType.ConflictsDeactivated:
					NameBasedType = false;
					exported = ConflictsDeactivated;
					break;
				case NotificationType.ConflictsIgnored:
					NameBasedType = false;
					exported = ConflictsIgnored;
					break;
				case NotificationType.ConflictsFound:
					NameBasedType = false;
					exported = ConflictsFound;
					break;
				default:
					exported = null;
					return false;
			}

			// The payload must match the kind exactly: ConflictsFound with ids {3, 7} passes, but
			// Stopped with ids, or a conflict kind with file names set, returns false with
			// exported null.
			if (IdBasedType != expectIds || NameBasedType != expectFileNames)
			{
				exported = null;
				return false;
			}

			if (expectIds)
			{
				foreach (short id in Ids)
				{
					// Each id is appended after a comma, so ConflictsFound with ids {3, 7} gives
					// F,3,7; the ids need no escaping because a short's text has no comma.
					exported = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", exported, Comma.ToString(CultureInfo.InvariantCulture), id.ToString(CultureInfo.InvariantCulture));
				}
			}
			else if (expectFileNames)
			{
				// Escaping commas keeps the whole file-name string in one field, which is why
				// ImportValue can demand exactly two fields for Stopped.
				string escaped = StringHandling.EscapeString(fileNames, Comma);
				exported = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", exported, Comma, escaped);
			}

			return true;
		}

		protected override bool ImportValue(string imported)
		{
			// Cleared first so a failed or payload-free import never shows payloads left over from
			// an earlier import.
			Ids = null;
			fileNames = null;

			string[] imports = imported.Split(Comma);
			int fieldCount = imports.Length;

			if (fieldCount < 1)
			{
				Type = NotificationType.Unknown;
				return false;
			}

			bool hasParameters = false;
			if (fieldCount > 1)
			{
				hasParameters = true;
			}

			bool IsIdBasedType = true;

			bool IsNameBasedType = true;
			switch (imports[0])
			{
				case Started:
					Type = NotificationType.Started;
					IsIdBasedType = false;
					IsNameBasedType = false;
					break;
				case Stopped:
					Type = NotificationType.Stopped;
					IsIdBasedType = false;
					break;
				case ConflictsDeactivated:
					Type = NotificationType.ConflictsDeactivated;
					IsNameBasedType = false;
					break;
				case ConflictsIgnored:
					Type = NotificationType.ConflictsIgnored;
					IsNameBasedType = false;
					break;
				case ConflictsFound:
					Type = NotificationType.ConflictsFound;
					IsNameBasedType = false;
					break;
				default:
					Type = NotificationType.Unknown;
					return false;
			}

			// For id kinds every field after the code must parse as a short: F,3,x fails, and so
			// does F, because its empty trailing field does not parse.
			if (IsIdBasedType)
			{
				if (!hasParameters)
				{
					Type = NotificationType.Unknown;
					return false;
				}

				Ids = new List<short>(fieldCount - 1);

				for (int index = 1; index < fieldCount; ++index)
				{
					short id;
					bool parsed = Int16.TryParse(imports[index], out id);
					if (!parsed)
					{
						Type = NotificationType.Unknown;
						Ids = null;
						return false;
					}

					Ids.Add(id);
				}
			}
			else if (IsNameBasedType)
			{
				// Stopped needs exactly one escaped field after the code; a bare P or extra
				// unescaped commas are rejected.
				if (fieldCount != 2)
				{
					Type = NotificationType.Unknown;
					return false;
				}

				string escaped = imports[1];
				bool conversionOk = StringHandling.UnescapeString(escaped, out fileNames);

				if (!conversionOk)
				{
					Type = NotificationType.Unknown;
					fileNames = null;
					return false;
				}
			}
			else if (hasParameters)
			{
				// Started takes no payload, so S followed by any field is rejected.
				Type = NotificationType.Unknown;
				return false;
			}

			return true;
		}

		public ConflictManagerServiceNotification(NotificationType notificationType)
		{
			Type = notificationType;
			Ids = null;
			fileNames = null;
		}

		/// <summary>
		/// The list reference is stored, not copied, so changes the caller makes to it before
		/// export appear in the output.
		/// </summary>
		public ConflictManagerServiceNotification(NotificationType notificationType, List<short> conflictIds)
		{
			Type = notificationType;
			Ids = conflictIds;
			fileNames = null;
		}

		public ConflictManagerServiceNotification(NotificationType notificationType, string processStartFileNames)
		{
			Type = notificationType;
			Ids = null;
			fileNames = processStartFileNames;
		}
	}
}
