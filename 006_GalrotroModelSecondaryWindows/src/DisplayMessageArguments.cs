/*
 * Carries one message's caption, text, icon and button labels in, and Option1IsChosen, the only
 * publicly settable property, carries the user's choice back out.
 */
using System;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Model.SecondaryWindows
{
	/// <summary>
	/// Arguments for method DisplayMessage().
	/// </summary>
	internal class DisplayMessageArguments : IDisplayMessageArguments
	{
		/// <summary>
		/// Set only by the constructor, so the message type stays fixed for the object's life.
		/// </summary>
		public MessageType Type { get; private set; }
		public string MessageBoxCaption { get; internal set; }
		public string MessageBoxText { get; internal set; }
		public MessageBoxIcon Icon { get; internal set; }
		public bool TopMost { get; internal set; }
		public string OptionButton1Text { get; internal set; }
		public string CancelButtonText { get; internal set; }
		public bool Option1IsChosen { get; set; }

		/// <summary>
		/// Constructor.
		/// </summary>
		internal DisplayMessageArguments(MessageType type)
		{
			Type = type;
		}
	}
}
