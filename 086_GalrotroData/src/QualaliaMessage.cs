/*
 * Holds one user-facing message: an id, a show flag, text, a caption and a message box icon. Under
 * XML serialization, Show and Icon become attributes and Caption and Text become elements. Id is
 * skipped, so a deserialized message keeps the parameterless constructor's GenericMessage id.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using Galrotro.Base.Contracts;
using Galrotro.Common;

namespace Galrotro.Data
{
	[Serializable]
	[ComVisible(false)]
	public sealed class QualaliaMessage : IQualaliaMessage
	{
		#region Constructors

		/// <summary>
		/// Defaults to a shown generic message with empty text and the information icon; XML
		/// deserialization starts from these values.
		/// </summary>
		public QualaliaMessage()
			: this(MessageID.GenericMessage, true, string.Empty, MessageBoxIcon.Information)
		{
		}

		public QualaliaMessage(MessageID id, bool show, string text, MessageBoxIcon icon)
		{
			this.id = id;
			this.show = show;
			this.text = text;
			this.icon = icon;
			// Caption is not a constructor argument, so it starts empty and changes only through
			// the property.
			this.caption = string.Empty;
		}

		#endregion

		#region Interface Members

		public string Caption
		{
			get { return caption; }
			set { caption = value; }
		}

		[XmlIgnore]
		public MessageID Id
		{
			get { return id; }
			set { id = value; }
		}

		[XmlAttribute(AttributeName = "Show")]
		public bool Show
		{
			get { return show; }
			set { show = value; }
		}

		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		[XmlAttribute(AttributeName = "Icon")]
		public MessageBoxIcon Icon
		{
			get { return icon; }
			set { icon = value; }
		}

		#endregion

		public override string ToString()
		{
			// Builds two lines: the id, show flag, icon and caption first, then the text on the
			// next line indented by two spaces.
			return id + ": show=" + FormatHandler.TF(show) + ";Icon=" + icon + "; " + caption + Environment.NewLine + "  " + text;
		}

		private MessageID id;
		private bool show;
		private string text;
		private MessageBoxIcon icon;
		private string caption;
	}
}
