/*
 * Holds one URL piece of a message as an IMessageChunk, storing the given URL in Content.
 */
using System.Diagnostics.CodeAnalysis;

namespace Galrotro.CommonDialogs
{
	internal class UrlChunk : IMessageChunk
	{
		public string Content
		{
			get;
			private set;
		}

		[SuppressMessage("Microsoft.MaintainabilityRules", "SA1600:ElementsMustBeDocumented", Justification = "Reviewed")]
		internal UrlChunk(string url)
		{
			this.Content = url;
		}
	}
}
