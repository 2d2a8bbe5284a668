using System.Drawing;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// Shortens a text that does not fit its rectangle: words (then characters) are taken off the
    /// end and an ellipsis is added until the fit test of the chosen option passes.
    /// </summary>
    internal sealed class EllispsisModifier
    {
        private const string Ellipsis = "...";

        private readonly string text;
        private readonly IStringFitTest fitTest;

        public EllispsisModifier(EllipsisModificationOptions option, Graphics graphics, string s, Font font, Rectangle rectangle)
        {
            text = s;
            fitTest = new StringFitTestFactory().Create(option, graphics, font, rectangle);
        }

        public EllispsisModifier(Graphics graphics, string s, Font font, Rectangle rectangle, int lineLimit)
            : this(EllipsisModificationOptions.LimitLines, graphics, s, font, rectangle)
        {
            var limit = fitTest as ILineLimit;
            if (limit != null)
            {
                limit.LineLimit = lineLimit;
            }
        }

        /// <summary>
        /// Returns the text unchanged when it fits (or no test applies), else its longest start,
        /// cut at a word (a single word at a character), that fits with the ellipsis.
        /// </summary>
        public string Apply()
        {
            if (fitTest == null || string.IsNullOrEmpty(text) || fitTest.CanFit(text))
            {
                return text;
            }

            string remaining = text.TrimEnd();
            while (remaining.Length > 0)
            {
                int cut = remaining.LastIndexOf(' ');
                remaining = cut > 0 ? remaining.Substring(0, cut).TrimEnd() : remaining.Substring(0, remaining.Length - 1);
                if (fitTest.CanFit(remaining + Ellipsis))
                {
                    return remaining + Ellipsis;
                }
            }

            return string.Empty;
        }
    }
}
