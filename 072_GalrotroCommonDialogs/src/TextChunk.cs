/*
 * Holds one plain-text piece of a message as an IMessageChunk, with Content set once by the
 * constructor.
 */
using System.Diagnostics.CodeAnalysis;

namespace Galrotro.CommonDialogs
{
	internal class TextChunk : IMessageChunk
	{
		public string Content
		{
			get;
			private set;
		}

		[SuppressMessage("Microsoft.MaintainabilityRules", "SA1600:ElementsMustBeDocumented", Justification = "Reviewed")]
		internal TextChunk(string content)
		{
			this.Content = content;
		}
	}
}
