using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
    /// <summary>
    /// Implements the basic string container for an SMS.
    /// </summary>
    [Serializable]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class SMS
    {
        /// <summary>
        /// Represents the unique ID (database).
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Represents, whether the SMS is new or has already been read.
        /// </summary>
        public Boolean IsRead { get; set; }

        /// <summary>
        /// Which phone number or name is delivering this SMS?
        /// </summary>
        public String FromTo { get; set; }

        /// <summary>
        /// The message itself.
        /// </summary>
        public String Message { get; set; }

        /// <summary>
        /// Provides info on the setting of the SMS when it has been processed.
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Folder over which this SMS has been received.
        /// </summary>
        public String Folder { get; set; }

        /// <summary>
        /// Empty constructor, needed for serialization.
        /// </summary>
        public SMS()
        {
            // Deserialization starts from empty strings and a read message. Id stays Guid.Empty
            // and Time stays DateTime.MinValue until they are set.
            FromTo = String.Empty;
            Message = String.Empty;
            Folder = String.Empty;
            IsRead = true;
        }

        /// <summary>
        /// Standard constructor.
        /// </summary>
        /// <param name="id">The ID of this SMS (database).</param>
        /// <param name="fromTo">From where did this SMS come / where to it go?</param>
        /// <param name="message">The content of this message.</param>
        /// <param name="folder">Folder over which this SMS has been received (SquareA, WMA60, MAPI)</param>
        /// <param name="isRead">Whether this new SMS has already been read or not.</param>
        /// <param name="time">Timestamp of its processing.</param>
        public SMS(Guid id, String fromTo, String message, String folder, Boolean isRead, DateTime time)
        {
            // Values are stored as given; null strings are not replaced with empty ones here.
            Id = id;
            FromTo = fromTo;
            Message = message;
            Folder = folder;
            IsRead = isRead;
            Time = time;
        }

        /// <summary>
        /// The usual ToString() override.
        /// </summary>
        public override String ToString()
        {
            // "*" marks a read message and "-" an unread one. Time uses the sortable "s" pattern,
            // yyyy-MM-ddTHH:mm:ss.
            string read = IsRead ? "*" : "-";
            return (read + " [" + Folder + "] " + Id + " Nb= " + FromTo + ";Msg=" + Message + ";Time=" + Time.ToString("s"));
        }
    }
}
