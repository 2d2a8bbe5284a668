using System.Drawing;

namespace Galrotro.View.Shared
{
	/// <summary>
	/// A mutable holder that groups a text with the font, color, ellipsis options and weight it is
	/// to be drawn with.
	/// </summary>
	public sealed class TextSample
	{
		public TextSample (string text, Font font, Color color, EllipsisModificationOptions options, float weight)
		{
			Text    = text;
			Font    = font;
			Color   = color;
			Options = options;
			Weight  = weight;
		}
		
		public string Text    { get; set; }
		public Font   Font    { get; set; }
		public Color  Color   { get; set; }
		public EllipsisModificationOptions Options { get; set; }
		public float  Weight  { get; set; }
		
	}
}
