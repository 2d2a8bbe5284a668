/*
 * Carries one event for device info changes: its kind, a snapshot of errors and the networks
 * currently available, plus a one-line text dump for logging. CreateReadOnlyCollection builds the
 * error snapshot by deep-copying a pending exception list and then emptying that list, so each
 * batch of errors is handed out once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.IO;

using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;

namespace Galrotro.Data
{
	/// <summary>
	/// Data for device info changed events.
	/// </summary>
	[Serializable]
	[ComVisible(false)]
	public sealed class EventData
	{
		public EventData()
		{
			EventState = EventType.DeviceInfoChanged;
		}

		/// <summary>
		/// \copydoc idSerialData0
		/// </summary>
		public EventType EventState { get; set; }

		/// <summary>
		/// List of AlertExceptions occured in the lib.
		/// </summary>
		public ReadOnlyCollection<Exception> Errors { get; set; }

		/// <summary>
		/// List of Networks available.
		/// </summary>
		public ReadOnlyCollection<Network> Networks { get; set; }

		/// <summary>
		/// Describes the event data.
		/// </summary>
		/// <returns>A string</returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder(400);

			sb.Append("EventData => EventState: ").Append(EventState.ToString());
			sb.Append(" Errors: ");
			if (Errors == null)
			{
				sb.Append("null ");
			}
			else
			{
				// Reading the property once into a local means the loop below works on a single
				// reference, even if Errors is reassigned while the text is built.
				ReadOnlyCollection<Exception> errors = Errors;

				if (errors != null)
				{
					foreach (Exception ex in errors)
					{
						GenericException genericException = ex as GenericException;

						if (genericException != null)
						{
							sb.Append(genericException.ToString());
						}
						else
						{
							sb.Append(ex.ToString());
						}
					}
				}
			}

			sb.Append("Networks: ");
			if (Networks == null)
			{
				sb.Append("null ");
			}
			else
			{
				foreach (Network net in Networks)
				{
					sb.Append(net);
				}
			}
			return sb.ToString();
		}

		public static ReadOnlyCollection<Exception> CreateReadOnlyCollection(List<Exception> list)
		{
			if (list != null && list.Count > 0)
			{
				BinaryFormatter formatter = new BinaryFormatter();
				MemoryStream stream = new MemoryStream();
				// The BinaryFormatter round trip makes a deep copy, so the snapshot shares no
				// exception objects with the list emptied below. Every exception in the list must
				// be serializable; if Serialize throws, the list is not cleared.
				formatter.Serialize(stream, list);
				stream.Flush();
				stream.Position = 0;
				List<Exception> deepCopyList = (List<Exception>)formatter.Deserialize(stream);

				stream.Dispose();

				ReadOnlyCollection<Exception> errors = new ReadOnlyCollection<Exception>(deepCopyList);

				// Clear Alert list
				list.Clear();

				return errors;
			}
			// An empty list gives null just like a null list does, and it is left untouched;
			// ToString then shows the errors as "null ".
			return null;
		}
	}
}
