/*
 * A QualaliaException with one extra string parameter. It adds the parameter under the key "param"
 * and then lets the base class store its id and message.
 */
using System;
using System.Runtime.Serialization;
using Galrotro.Base.Contracts;

namespace Galrotro.Data
{
	[Serializable]
	public class OneParamException : QualaliaException
	{
		public String Param { get; set; }

		public OneParamException()
		{
		}

		public OneParamException(string logMessage, MessageID id, String param)
			: base(logMessage, id)
		{
			this.Param = param;
		}

		protected OneParamException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// The key must match the one written in GetObjectData, or the parameter is lost on
			// deserialization.
			this.Param = info.GetString("param");
		}


		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("param", this.Param);
			base.GetObjectData(info, context);
		}

		public override string ToString()
		{
			return "OneParamException: " + this.Param + "; ID=" + this.Id + ";Msg=" + this.Message;
		}
	}
}
