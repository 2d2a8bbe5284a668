/*
 * An exception tagged with a MessageID. It stores the id as an int under the key "id" and casts it
 * back when deserialized, so copies keep the id.
 */
using System;
using System.Runtime.Serialization;
using Galrotro.Base.Contracts;

namespace Galrotro.Data
{
	[Serializable]
	public class QualaliaException : Exception
	{
		public MessageID Id { get; set; }

		public QualaliaException()
		{
		}

		public QualaliaException(MessageID id) : base()
		{
			this.Id = id;
		}

		public QualaliaException(string logMessage, MessageID id)
			: base(logMessage)
		{
			this.Id = id;
		}

		protected QualaliaException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// This is the reverse of the int written in GetObjectData; the names of both keys must
			// stay the same.
			this.Id = (MessageID)info.GetInt32("id");
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("id", (int)this.Id);
			base.GetObjectData(info, context);
		}

		public override string ToString()
		{
			return "QualaliaException: ID=" + this.Id + ";Msg=" + this.Message;
		}
	}
}
