using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;

using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.Common;

namespace Galrotro.Platform
{
	[ComVisible(false)]
	[Serializable]
	public sealed class QualaliaMessage : IQualaliaMessage
	{
		// FIELDS AND PROPERTIES

		/// <summary>
		/// Returns the caption for the message dialog.
		/// </summary>
		public string Caption { get; set; }

		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		/// <value>The id.</value>
		[XmlIgnore()]
		public MessageID Id { get; set; }

		/// <summary>
		/// Determines whether the user is informed about this message through displaying a dialog.
		/// </summary>
		[XmlAttribute("Show")]
		public bool Show { get; set; }

		/// <summary>
		/// Gets or sets the message text.
		/// </summary>
		public string Text { get; set; }

		/// <summary>
		/// Returns the icon for the message dialog.
		/// </summary>
		[XmlAttribute("Icon")]
		public MessageBoxIcon Icon { get; set; }

		/// <summary>
		/// XmlSerializer needs this constructor. Id is not serialised, so a deserialised message
		/// keeps InternalSystemError.
		/// </summary>
		public QualaliaMessage() : this(MessageID.InternalSystemError, true, string.Empty, MessageBoxIcon.Asterisk) { }

		public QualaliaMessage(MessageID id, bool show, string text, MessageBoxIcon icon)
		{
			this.Id = id;
			this.Show = show;
			this.Text = text;
			this.Icon = icon;
			// Caption has no constructor parameter; it starts empty and is set afterwards.
			this.Caption = string.Empty;
		}

		public override string ToString()
		{
			// The header fits on one line and the text follows, indented two spaces, on the next
			// line.
			return Id.ToString() + ": show=" + FormatHandler.TF(this.Show) + ";Icon=" +
				Icon.ToString() + "; " + Caption + Environment.NewLine + "  " + Text;
		}
	}
}
