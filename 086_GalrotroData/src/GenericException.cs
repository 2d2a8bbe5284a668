/*
 * An exception that carries what a message box needs (title, text, icon, button) separately from
 * the log text held in Message. The serialization constructor reads the same four keys that
 * GetObjectData writes, so a copy keeps them across a binary round trip.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Text;

namespace Galrotro.Data
{
	[Serializable]
	public class GenericException : Exception
	{
		public MessageBoxIcon Icon { get; set; }
		public String Title { get; set; }
		public String Msg { get; set; }
		public String Button { get; set; }

		public GenericException()
		{
		}

		public GenericException(string logMessage, string title, string msg, MessageBoxIcon icon)
			: base(logMessage)
		{
			this.Title = title;
			this.Msg = msg;
			this.Icon = icon;
			// This constructor starts Button as empty; the parameterless one leaves all four text
			// properties null.
			this.Button = string.Empty;
		}

		protected GenericException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			this.Title = info.GetString("Title");
			this.Msg = info.GetString("Msg");
			// Icon still has its default value here, so GetType gives the MessageBoxIcon type
			// without naming it.
			this.Icon = (MessageBoxIcon)info.GetValue("Icon", this.Icon.GetType());
			this.Button = info.GetString("Button");
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Title", this.Title);
			info.AddValue("Msg", this.Msg);
			info.AddValue("Icon", this.Icon);
			info.AddValue("Button", this.Button);
			base.GetObjectData(info, context);
		}

		public override string ToString()
		{
			return "GenericException: Title=" + this.Title + ";Msg=" + this.Msg + ";Icon=" + this.Icon + ";Log=" + this.Message + ";Button=" + this.Button;
		}
	}
}
